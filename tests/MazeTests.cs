/*
 * Drives the game-mode menu, the maze menu and the maze scenes through Play steps. The tests check
 * scene loads, quit requests, panda movement and which racer wins. Race seeds Unity's random
 * generator before loading a race scene so the maze comes out the same each run, and Walls reads
 * its layout as whole-number cells. Follow advances a race in 0.05 s steps and records every cell
 * the bot is seen on. ShortestSteps finds the true shortest route with a breadth-first search, so
 * the tests can check that the bot took no detour.
 */
using System.Collections.Generic;
using System.Linq;
using MazeGame;
using MazeGame.Core;
using MazeGame.Maze;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MazeTests
{
    [Fact]
    public void GameModesButtonsLoadTheThreeMenusAndQuitEndsTheRun()
    {
        // Each button gets a fresh run, since a click leaves the GameModes scene.
        foreach (var (button, scene) in new[] { ("Dungeon", "MainMenu"), ("Maze", "MazeMenu"), ("Pathfinding", "Pathfinding") })
        {
            Play.Start("scene GameModes", $"click {button}", "wait 0.05");
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
        }
        Play.Start("scene GameModes", "click Quit");
        Assert.True(Engine.quitRequested);
    }

    [Fact]
    public void MazeMenuStartsTheRaceSwapsThePanelsAndExits()
    {
        // The Instructions button toggles between the two panels.
        Play.Start("scene MazeMenu", "click Instructions");
        Assert.Null(GameObject.Find("MenuPanel"));
        Assert.NotNull(GameObject.Find("InstructionsPanel"));
        Play.Do("click Instructions");
        Assert.NotNull(GameObject.Find("MenuPanel"));
        Assert.Null(GameObject.Find("InstructionsPanel"));
        Play.Do("click Start", "wait 0.05");
        Assert.Equal("MazeGame", SceneManager.GetActiveScene().name);
        Play.Do("scene MazeMenu", "click Exit");
        Assert.True(Engine.quitRequested);
    }

    [Fact]
    public void TheRaceIsBuiltThePandaWalksAndTheBotWinsAlongTheShortestPath()
    {
        HashSet<(int, int)> walls = Race("MazeGame");
        // Range(-1, 12) covers -1 to 10, so maze cells 0 to 9 are walled in on all four sides.
        Assert.All(Enumerable.Range(-1, 12), i => Assert.Subset(walls, new HashSet<(int, int)> { (i, -1), (i, 10), (-1, i), (10, i) }));
        Assert.Equal(new Vector3(0f, 0f), GameObject.Find("StartIndicator").transform.position);
        Assert.Equal(new Vector3(9f, 9f), GameObject.Find("EndIndicator").transform.position);
        // The walled area plus half a cell of margin must fit a 1920 by 1080 screen and span more
        // than 900 pixels of its height, with the camera on the centre (4.5, 4.5).
        Vector3 low = Camera.main.WorldToScreenPoint(new Vector3(-1.5f, -1.5f)), high = Camera.main.WorldToScreenPoint(new Vector3(10.5f, 10.5f));
        Assert.True(low.x > 0f && low.y > 0f && high.x < 1920f && high.y < 1080f && high.y - low.y > 900f);
        Assert.Equal(new Vector3(4.5f, 4.5f), Camera.main.transform.position);

        // Up the open corridor, then against the wall on its right, while the bot sets off.
        Transform bot = GameObject.Find("Bot_Original").transform;
        var cells = new HashSet<(int, int)> { (0, 0) };
        GameObject panda = GameObject.Find("Player_Original");
        var sprite = panda.GetComponent<SpriteRenderer>();
        Play.Do("key w down");
        Follow(bot, cells, 0.5f);
        // Half a second up the corridor takes the panda past y = 1 with x unchanged. Pushing right
        // then moves it only 0.05 to 0.11 before the wall stops it, and the sprite switches to
        // side walking.
        Assert.True(panda.transform.position.y > 1f);
        Assert.Equal(0f, panda.transform.position.x, 3);
        Assert.StartsWith("panda walk up", sprite.sprite.name);
        Play.Do("key w up", "key d down");
        Follow(bot, cells, 0.5f);
        Play.Do("key d up");
        Assert.InRange(panda.transform.position.x, 0.05f, 0.11f);
        Assert.StartsWith("panda walk side", sprite.sprite.name);
        // The timer text after its first six characters reads about the one second the two Follow
        // calls took.
        Assert.InRange(float.Parse(Play.Get<Text>("TimerText").text.Substring(6)), 0.95f, 1.1f);

        Follow(bot, cells, 30f);
        Assert.Empty(cells.Intersect(walls));
        Assert.Contains((9, 9), cells);
        // The set holds distinct cells including the start, so it has one more than the shortest
        // step count only if the bot kept to a shortest route; for example, 18 steps give 19
        // cells.
        Assert.Equal(ShortestSteps(walls) + 1, cells.Count);
        Assert.Equal("The bot wins!", Play.Get<Text>("WinText").text);
        Vector3 stopped = panda.transform.position;
        // After the win, pressing a key no longer moves the panda.
        Play.Do("key s down", "wait 0.3", "key s up");
        Assert.Equal(stopped, panda.transform.position);

        Play.Do("click Restart", "wait 0.05");
        // Restart builds a different maze because the seed isn't set again. It also hides the win
        // panel and puts the panda back at the start.
        Assert.NotEqual(walls, Walls());
        Assert.Null(GameObject.Find("WinPanel"));
        Assert.Equal(new Vector3(0f, 0f), GameObject.Find("Player_Original").transform.position);
        Play.Do("click Exit", "wait 0.05");
        Assert.Equal("GameModes", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheAStarBotWinsAlongTheShortestPath()
    {
        HashSet<(int, int)> walls = Race("MazeGameAStar");
        Transform bot = Play.Get<AStarMazeBot>("Bot_Original").transform;
        var cells = new HashSet<(int, int)> { (0, 0) };
        Follow(bot, cells, 30f);
        Assert.Empty(cells.Intersect(walls));
        Assert.Equal(ShortestSteps(walls) + 1, cells.Count);
        Assert.Equal("The bot wins!", Play.Get<Text>("WinText").text);
    }

    [Fact]
    public void TheSimplePlayerWalksStopsAtTheWallAndFinishesOnceAtTheEnd()
    {
        Play.Start("scene MazeWalk", "key d down", "wait 0.5", "key d up");
        Transform player = GameObject.Find("Player").transform;
        // Half a second of d moves the player exactly to x = 1.1, and the completion line appears
        // once in the log.
        Assert.Equal(new Vector3(1.1f, 0f), player.position);
        Assert.Null(GameObject.Find("CompletedText"));
        string log = Play.Do("key a down", "wait 0.2", "key a up", "key w down", "wait 1.5");
        Assert.True(player.position.y > 2f);
        Assert.Equal("Maze completed!", Play.Get<Text>("CompletedText").text);
        Assert.Single(log.Split('\n'), l => l.Trim() == "Maze Completed!");
    }

    [Fact]
    public void AnEmptySceneNameIsLoggedAndNothingLoads()
    {
        Play.Start("scene GameModes");
        // With the Maze button's scene name emptied, the click logs an error and the scene stays
        // GameModes.
        Play.Get<MainMenuNavigation>("GameModes").gameMode2SceneName = "";
        string log = Play.Do("click Maze", "wait 0.05");
        Assert.Contains("Error: Scene name is not set!", log);
        Assert.Equal("GameModes", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ThePandaWinsWhenFirstAndTheBotsLaterFinishChangesNothing()
    {
        Race("MazeGame");
        GameObject panda = GameObject.Find("Player_Original");
        // Placed one cell below the end (9, 9), so half a second of w reaches it before the bot.
        panda.transform.position = new Vector3(9f, 8f);
        string log = Play.Do("key w down", "wait 0.5");
        Assert.Equal("You win!", Play.Get<Text>("WinText").text);
        Vector3 finished = panda.transform.position;
        // The bot still finishes and logs it, but the win text and the stopped panda stay as they
        // were.
        log += Play.Do("wait 6");
        Assert.Contains("Bot reached the end!", log);
        Assert.Equal("You win!", Play.Get<Text>("WinText").text);
        Assert.Equal(finished, panda.transform.position);
    }

    [Fact]
    public void ThePandaFavoursTheSideKeyWhenTwoAreHeld()
    {
        Race("MazeGame");
        Transform panda = GameObject.Find("Player_Original").transform;
        // With w and d both held, only the side key counts: y stays 0 and x moves as far as with d
        // alone.
        Play.Do("key w down", "key d down", "wait 0.5");
        Assert.Equal(0f, panda.position.y, 3);
        Assert.InRange(panda.position.x, 0.05f, 0.11f);
    }

    [Fact]
    public void ARestartDuringATransitionIsRefused()
    {
        Race("MazeGame");
        // Calling RestartGame starts a transition; the Restart click during it must not disable
        // either racer.
        Play.Get<GameManager>("GameManager").RestartGame();
        Play.Do("click Restart");
        Assert.True(Play.Get<PandaController>("Player_Original").enabled);
        Assert.True(Play.Get<MazeBot>("Bot_Original").enabled);
    }

    // Seed 1 opens only the corridor up from the start.
    private static HashSet<(int, int)> Race(string scene)
    {
        // Started first so the seed is set after startup and just before the scene builds its
        // maze.
        Play.Start();
        Random.InitState(1);
        Play.Do($"scene {scene}");
        return Walls();
    }

    /// <summary>
    /// Rounds each wall's position to its cell; duplicates collapse in the set.
    /// </summary>
    private static HashSet<(int, int)> Walls() => GameObject.FindGameObjectsWithTag("Wall")
        .Select(w => (Mathf.RoundToInt(w.transform.position.x), Mathf.RoundToInt(w.transform.position.y))).ToHashSet();

    // The steps of the shortest way from the start (0, 0) to the end (9, 9) through the open cells.
    private static int ShortestSteps(HashSet<(int, int)> walls)
    {
        // TryAdd keeps only a cell's first, shortest visit. The border walls at -1 and 10 keep the
        // search finite, and an unreachable end throws on the final lookup.
        var steps = new Dictionary<(int, int), int> { [(0, 0)] = 0 };
        var queue = new Queue<(int x, int y)>(new[] { (0, 0) });
        while (queue.Count > 0)
        {
            var (x, y) = queue.Dequeue();
            foreach (var next in new[] { (x + 1, y), (x - 1, y), (x, y + 1), (x, y - 1) })
                if (!walls.Contains(next) && steps.TryAdd(next, steps[(x, y)] + 1)) queue.Enqueue(next);
        }
        return steps[(9, 9)];
    }

    // Runs the race for the seconds given or until the win panel shows, adding the bot's cells.
    private static void Follow(Transform bot, HashSet<(int, int)> cells, float seconds)
    {
        // The 0.01 margin stops float drift in Time.time from adding a step, so 0.5 seconds is ten
        // waits of 0.05. The loop also ends once the win panel exists.
        for (float end = Time.time + seconds; Time.time < end - 0.01f && GameObject.Find("WinPanel") == null;)
        {
            Play.Do("wait 0.05");
            cells.Add((Mathf.RoundToInt(bot.position.x), Mathf.RoundToInt(bot.position.y)));
        }
    }
}
