/*
 * The hub and the maze race: the game modes menu, the maze menu, the race against the shortest
 * path bot and against the A* bot, and the simple maze walk.
 */
using MazeGame.Core;
using MazeGame.Maze;
using MazeGame.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
// The global namespace has a MazeGenerator and a PlayerController of its own.
using RaceMaze = MazeGame.Maze.MazeGenerator;
using WalkPlayer = MazeGame.Core.PlayerController;

public static partial class Scenes
{
    // 3 GameModes: a button for each mode's menu, and Quit.
    public static void GameModes()
    {
        MainCamera();
        MainMenuNavigation modes = Add<MainMenuNavigation>(Obj("GameModes"),
            ("gameMode1SceneName", "MainMenu"), ("gameMode2SceneName", "MazeMenu"), ("gameMode3SceneName", "Pathfinding"));
        Button("Dungeon", onClick: modes.LoadGameMode1Scene);
        Button("Maze", onClick: modes.LoadGameMode2Scene);
        Button("Pathfinding", onClick: modes.LoadGameMode3Scene);
        Button("Quit", onClick: modes.QuitGame);
    }

    // 4 MazeMenu: the controller wires its own buttons, which sit beside the two panels so that
    // Instructions can swap them back.
    public static void MazeMenu()
    {
        MainCamera();
        Transform canvas = Obj("Canvas").transform;
        GameObject menu = Obj("MenuPanel", parent: canvas);
        Label("Title", menu.transform, "Maze Race");
        GameObject help = Obj("InstructionsPanel", parent: canvas, active: false);
        Label("InstructionsText", help.transform, "Move the panda with WASD or the arrows and reach the end before the bot.");
        Add<MainMenuController>(Obj("MainMenuController"),
            ("startGameButton", Button("Start", canvas)), ("instructionsButton", Button("Instructions", canvas)),
            ("exitGameButton", Button("Exit", canvas)), ("mainMenuPanel", menu), ("instructionsPanel", help));
    }

    // 5 MazeGame and 6 MazeGameAStar: MazeGenerator builds the maze from its prefabs and starts the
    // panda and the bot; it shows the maze panel and hands the win panel to the GameManager. A 10 by
    // 10 maze keeps a race to a few seconds.
    public static void MazeGame() => Race<MazeBot>();
    public static void MazeGameAStar() => Race<AStarMazeBot>();

    private static void Race<TBot>() where TBot : Component
    {
        MainCamera();
        Transform canvas = Obj("Canvas").transform;
        GameObject mazePanel = Obj("MazePanel", parent: canvas, active: false);
        GameObject winPanel = Obj("WinPanel", parent: canvas, active: false);
        // PandaController brings its Rigidbody2D, CircleCollider2D and SpriteRenderer.
        GameObject panda = Engine.Prefab("Panda");
        Add<PandaController>(panda, ("idleDownSprites", Frames("panda idle down")), ("idleUpSprites", Frames("panda idle up")),
            ("walkDownSprites", Frames("panda walk down")), ("walkUpSprites", Frames("panda walk up")),
            ("walkSideSprites", Frames("panda walk side")));
        // A Kinematic bot: it moves itself and does not push the panda.
        GameObject bot = Engine.Prefab("Bot");
        Add<SpriteRenderer>(bot, ("sprite", Art("bot")));
        Add<Rigidbody2D>(bot, ("bodyType", RigidbodyType2D.Kinematic));
        Add<CircleCollider2D>(bot);
        Add<TBot>(bot);
        Add<RaceMaze>(Obj("MazeGenerator"), ("mazeWidth", 10), ("mazeHeight", 10),
            ("wallPrefab", Tile("Wall")), ("pathPrefab", Tile("Path")), ("startPrefab", Tile("Start")), ("endPrefab", Tile("End")),
            ("playerPrefab", panda), ("botPrefab", bot),
            ("winPanel", winPanel), ("winText", Label("WinText", winPanel.transform)),
            ("mazePanel", mazePanel), ("timerText", Label("TimerText", mazePanel.transform)),
            ("restartButton", Button("Restart", mazePanel.transform)), ("exitButton", Button("Exit", mazePanel.transform)));
    }

    private static GameObject Tile(string name)
    {
        GameObject tile = Engine.Prefab(name);
        Add<SpriteRenderer>(tile, ("sprite", Art(name.ToLower())));
        return tile;
    }

    private static Sprite[] Frames(string name) => new[] { Art(name + " 1"), Art(name + " 2"), Art(name + " 3") };

    // 7 MazeWalk: a wall to the right, the end above, and the player; reaching the end shows the
    // hidden text.
    public static void MazeWalk()
    {
        MainCamera();
        foreach (float y in new[] { -1f, 0f, 1f })
            Add<BoxCollider2D>(Obj("Wall", 2f, y, tag: "Wall", layer: "Wall"));
        Add<BoxCollider2D>(Obj("End", 0f, 3f, tag: "End"), ("isTrigger", true));
        GameObject completed = Add<Text>(Obj("CompletedText", active: false), ("text", "Maze completed!")).gameObject;
        var reachedEnd = new UnityEvent();
        reachedEnd.AddListener(() => completed.SetActive(true));
        Add<WalkPlayer>(Obj("Player", tag: "Player", layer: "Player"), ("onReachedEnd", reachedEnd));
    }
}
