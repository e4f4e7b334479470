using UnityEngine;

public static partial class Scenes
{
    // 8 Pathfinding: the tile maze, the visualizer and its buttons, whose listeners it adds itself
    // in Start. The maze is 12 by 10 in the Inspector (MazeGen makes it 13 by 11).
    public static void Pathfinding()
    {
        MainCamera();
        GameObject wall = Engine.Prefab("Wall");
        Add<SpriteRenderer>(wall, ("sprite", Art("wall")));
        GameObject floor = Engine.Prefab("Floor");
        Add<SpriteRenderer>(floor, ("sprite", Art("floor")));
        MazeGen maze = Add<MazeGen>(Obj("MazeGen"),
            ("width", 12), ("height", 10), ("wallPrefab", wall), ("floorPrefab", floor));
        GameObject indicator = Engine.Prefab("PathIndicator");
        Add<SpriteRenderer>(indicator, ("sprite", Art("indicator")));
        PathfindingVisualizer visualizer = Add<PathfindingVisualizer>(Obj("PathfindingVisualizer"),
            ("mazeGenerator", maze), ("pathIndicatorPrefab", indicator));
        Transform canvas = Obj("Canvas").transform;
        foreach (var (field, name) in new[] { ("astarButton", "A*"), ("dijkstraButton", "Dijkstra"),
            ("bfsButton", "BFS"), ("resetButton", "Reset"), ("exitButton", "Exit") })
            Set(visualizer, field, Button(name, canvas));
    }

    // 9 Agents: a 6 by 4 maze of nodes on the x-z plane, the three agents above its first node,
    // and the UI that UIManager shows, with its Quit button.
    public static void Agents()
    {
        MainCamera();
        GameObject node = Engine.Prefab("MazeNode");
        string[] sides = { "Right", "Left", "Up", "Down" };
        var walls = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            walls[i] = Obj(sides[i] + " Wall", parent: node.transform);
            walls[i].transform.position = new Vector3(i == 0 ? 0.5f : i == 1 ? -0.5f : 0f, 0.5f, i == 2 ? 0.5f : i == 3 ? -0.5f : 0f);
        }
        Add<MazeNode>(node, ("walls", walls));
        Add<MazeGenerator>(Obj("MazeGenerator"), ("nodePrefab", node.GetComponent<MazeNode>()), ("mazeSize", new Vector2Int(6, 4)));
        Add<AStarAgent>(Obj("AStarAgent", 0f, 0.5f));
        Add<BFSAgent>(Obj("BFSAgent", 0f, 0.5f));
        Add<DijkstraAgent>(Obj("DijkstraAgent", 0f, 0.5f));
        GameObject ui = Obj("UI", parent: Obj("Canvas").transform, active: false);
        Add<UIManager>(Obj("UIManager"), ("uiRoot", ui), ("quitButton", Button("Quit", ui.transform)));
    }
}
