/*
 * Checks the Pathfinding and Agents scenes by driving them through Play and then reading scene
 * objects. Pathfinding mazes are bool grids where true is a wall, and the visualizer's sprites are
 * mapped back to cells and colours. Agents mazes are MazeNode lists indexed x * 4 + y, with wall
 * directions numbered as in Steps. Seeding Random between boot and scene load makes a maze
 * repeatable.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PathTests
{
    /// <summary>
    /// The order right, left, up, down pairs each direction with its opposite, so d ^ 1 flips it;
    /// the same index is what gets passed to MazeNode.HasWall.
    /// </summary>
    static readonly Vector2Int[] Steps = { Vector2Int.right, Vector2Int.left, Vector2Int.up, Vector2Int.down };

    // The visualizer's indicators in the order shown: the maze cell under each, and its colour.
    static List<(Vector2Int cell, Color color)> Indicators()
    {
        MazeGen gen = Play.Get<MazeGen>("MazeGen");
        // Sprites sit centred on the grid, so adding half the size and rounding gives the cell:
        // with width 13, x = -6.5 maps to 0.
        return Play.Get<Transform>("PathfindingVisualizer").Cast<Transform>().Select(t => (new Vector2Int(
            Mathf.RoundToInt(t.position.x + gen.width / 2f), Mathf.RoundToInt(t.position.y + gen.height / 2f)),
            t.GetComponent<SpriteRenderer>().color)).ToList();
    }

    /// <summary>
    /// Color is a struct, so only this copy changes; explored cells are expected in this faded
    /// colour.
    /// </summary>
    static Color Faded(Color color) { color.a = 0.3f; return color; }

    /// <summary>
    /// Open (false) cells of row y, where row 0 holds the entrance and the top row holds the exit.
    /// </summary>
    static Vector2Int[] Gaps(bool[,] maze, int y) =>
        Enumerable.Range(0, maze.GetLength(0)).Where(x => !maze[x, y]).Select(x => new Vector2Int(x, y)).ToArray();

    /// <summary>
    /// Depth-first flood fill: open(cell, d) says whether step d may be taken, and seen.Add refuses
    /// repeats, so each cell is pushed once.
    /// </summary>
    static HashSet<Vector2Int> Reachable(Vector2Int from, System.Func<Vector2Int, int, bool> open)
    {
        var seen = new HashSet<Vector2Int> { from };
        var todo = new Stack<Vector2Int>(seen);
        while (todo.Count > 0)
        {
            Vector2Int cell = todo.Pop();
            for (int d = 0; d < 4; d++)
                if (open(cell, d) && seen.Add(cell + Steps[d])) todo.Push(cell + Steps[d]);
        }
        return seen;
    }

    [Fact]
    public void UIManagerShowsItsUIAndQuitLoadsGameModes()
    {
        Play.Start("scene Agents");
        Assert.True(GameObject.Find("UI").activeSelf);
        // From the Agents scene, Quit reaches GameModes within 0.02 s.
        Play.Do("click Quit", "wait 0.02");
        Assert.Equal("GameModes", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void EachSearchShowsTheExploredCellsThenThePathAndResetMakesANewMaze()
    {
        Play.Start();
        Random.InitState(1);
        Play.Do("scene Pathfinding", "wait 0.2");
        bool[,] maze = Play.Get<MazeGen>("MazeGen").maze;
        Vector2Int entrance = Assert.Single(Gaps(maze, 0)), exit = Assert.Single(Gaps(maze, maze.GetLength(1) - 1));
        Assert.Equal(new[] { (entrance, Color.green), (exit, Color.red) }, Indicators());
        var lengths = new List<int>();
        foreach (var (button, color) in new[] { ("A*", Color.red), ("Dijkstra", Color.blue), ("BFS", Color.green) })
        {
            // Indicators pile up across searches, so only those after this count belong to this
            // one.
            int before = Indicators().Count;
            Play.Do("click " + button);
            // Polls for at most 60 × 0.5 s, until the last indicator is the exit in the search
            // colour.
            for (int i = 0; i < 60 && !Indicators().Last().Equals((exit, color)); i++) Play.Do("wait 0.5");
            var shown = Indicators().Skip(before).ToList();
            // The shown items are a leading run of faded explored cells, then the solid-colour
            // path from entrance to exit.
            var explored = shown.TakeWhile(s => s.color.Equals(Faded(color))).Select(s => s.cell).ToList();
            var path = shown.Skip(explored.Count).Select(s => s.cell).ToList();
            Assert.NotEmpty(explored);
            Assert.All(explored, c => Assert.False(maze[c.x, c.y]));
            Assert.All(shown.Skip(explored.Count), s => Assert.Equal(color, s.color));
            Assert.Equal(entrance, path[0]);
            Assert.Equal(exit, path.Last());
            for (int i = 1; i < path.Count; i++)
            {
                // Each path step is one unit move onto an open cell.
                Assert.Contains(path[i] - path[i - 1], Steps);
                Assert.False(maze[path[i].x, path[i].y]);
            }
            lengths.Add(path.Count);
        }
        Assert.Single(lengths.Distinct());

        Play.Do("click Reset", "wait 0.2");
        bool[,] next = Play.Get<MazeGen>("MazeGen").maze;
        Assert.False(maze.Cast<bool>().SequenceEqual(next.Cast<bool>()));
        // Reset leaves only the two markers; row 10 is the top row when the height is 11.
        Assert.Equal(new[] { (Gaps(next, 0)[0], Color.green), (Gaps(next, 10)[0], Color.red) }, Indicators());
        Play.Do("click Exit", "wait 0.02");
        Assert.Equal("GameModes", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void MazeGenMakesItsSizesOddWallsTheBorderSaveTwoGapsAndReplacesItsTiles()
    {
        Play.Start("scene Pathfinding");
        MazeGen gen = Play.Get<MazeGen>("MazeGen");
        Assert.Equal((13, 11), (gen.width, gen.height));
        // The loop increment clicks Reset, so each of the three rounds checks a fresh maze.
        for (int round = 0; round < 3; round++, Play.Do("click Reset", "wait 0.2"))
        {
            bool[,] maze = gen.maze;
            Assert.Equal((13, 11), (maze.GetLength(0), maze.GetLength(1)));
            for (int y = 0; y < 11; y++) Assert.True(maze[0, y] && maze[12, y]);
            Vector2Int entrance = Assert.Single(Gaps(maze, 0));
            Assert.Single(Gaps(maze, 10));
            var open = Reachable(entrance, (c, d) =>
            {
                Vector2Int n = c + Steps[d];
                return n.x >= 0 && n.x < 13 && n.y >= 0 && n.y < 11 && !maze[n.x, n.y];
            });
            // Every open cell is reachable from the entrance, so no sealed pockets exist.
            Assert.Equal(maze.Cast<bool>().Count(wall => !wall), open.Count);
            // 30 cells joined by 29 openings and the two gaps, and more: the extra paths.
            Assert.True(open.Count > 61);
            Assert.Contains(Gaps(maze, 10)[0], open);
            var tiles = gen.transform.Cast<Transform>().ToList();
            Assert.Equal(13 * 11, tiles.Count);
            // Offsets 6.5 and 5.5, half of 13 and 11, map a tile back to its cell, whose flag
            // picks the sprite.
            Assert.All(tiles, t => Assert.Equal(
                maze[Mathf.RoundToInt(t.position.x + 6.5f), Mathf.RoundToInt(t.position.y + 5.5f)] ? "wall" : "floor",
                t.GetComponent<SpriteRenderer>().sprite.name));
        }
    }

    [Fact]
    public void ASearchIgnoresOtherClicksWhileRunningAndResetStopsIt()
    {
        // The BFS click and the second A* click land while A* runs and must change nothing.
        Play.Start("scene Pathfinding", "wait 0.2", "click A*", "wait 0.5", "click BFS", "click A*", "wait 0.5");
        // Past the two markers there are 8 to 11 faded red cells after 1 s, with no green and none
        // repeated, so nothing restarted.
        var shown = Indicators().Skip(2).ToList();
        Assert.InRange(shown.Count, 8, 11);
        Assert.All(shown, s => Assert.Equal(Faded(Color.red), s.color));
        Assert.Equal(shown.Count, shown.Select(s => s.cell).Distinct().Count());

        // Reset halts the search: a second later only the new maze's two markers remain.
        Play.Do("click Reset", "wait 1");
        bool[,] maze = Play.Get<MazeGen>("MazeGen").maze;
        Assert.Equal(new[] { (Gaps(maze, 0)[0], Color.green), (Gaps(maze, 10)[0], Color.red) }, Indicators());
        Play.Do("click BFS", "wait 0.5");
        Assert.Equal(Faded(Color.green), Indicators().Last().color);
    }

    [Fact]
    public void TheThreeAgentsEachWalkFromTheFirstNodeToTheLastAlongOpenWalls()
    {
        Play.Start();
        Random.InitState(2);
        Play.Do("scene Agents");
        List<MazeNode> nodes = Play.Get<MazeGenerator>("MazeGenerator").GetMazeNodes();
        Transform[] agents = { Play.Get<Transform>("AStarAgent"), Play.Get<Transform>("BFSAgent"), Play.Get<Transform>("DijkstraAgent") };
        // Agents move on the x-z plane, so a cell is the rounded x and z.
        var walks = agents.Select(a => new List<Vector2Int> { new Vector2Int(Mathf.RoundToInt(a.position.x), Mathf.RoundToInt(a.position.z)) }).ToArray();
        Vector3[] last = agents.Select(a => a.position).ToArray();
        // Takes up to 900 samples of 0.02 s, until every walk reaches (5, 3), the last node of the
        // 6 by 4 grid.
        for (int frame = 0; frame < 900 && !walks.All(w => w.Last() == new Vector2Int(5, 3)); frame++)
        {
            Play.Do("wait 0.02");
            for (int i = 0; i < 3; i++)
            {
                Vector3 p = agents[i].position;
                Assert.Equal(0.5f, p.y);
                // At each sample an agent has moved at most 5/60 units, plus slack, and stays at
                // height 0.5.
                Assert.True(Vector3.Distance(p, last[i]) <= 5f / 60f + 1e-4f);
                last[i] = p;
                var cell = new Vector2Int(Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.z));
                // A cell is logged only on a cell centre that differs from the last entry.
                if (Vector3.Distance(p, new Vector3(cell.x, 0.5f, cell.y)) < 1e-4f && walks[i].Last() != cell)
                    walks[i].Add(cell);
            }
        }
        foreach (List<Vector2Int> walk in walks)
        {
            Assert.Equal(Vector2Int.zero, walk[0]);
            Assert.Equal(new Vector2Int(5, 3), walk.Last());
            for (int i = 1; i < walk.Count; i++)
            {
                int d = System.Array.IndexOf(Steps, walk[i] - walk[i - 1]);
                // The step's index in Steps must have no wall on the node being left.
                Assert.False(nodes[walk[i - 1].x * 4 + walk[i - 1].y].HasWall(d));
            }
        }
        Assert.Single(walks.Select(w => w.Count).Distinct());
    }

    [Fact]
    public void TheAgentsMazeIsPerfectWithWallsRemovedInPairs()
    {
        Play.Start();
        for (int seed = 1; seed <= 3; seed++)
        {
            Random.InitState(seed);
            Play.Do("scene Agents");
            List<MazeNode> nodes = Play.Get<MazeGenerator>("MazeGenerator").GetMazeNodes();
            Assert.Equal(24, nodes.Count);
            int removed = 0;
            for (int x = 0; x < 6; x++)
                for (int y = 0; y < 4; y++)
                {
                    MazeNode node = nodes[x * 4 + y];
                    Assert.Equal(new Vector3(x, 0f, y), node.transform.position);
                    for (int d = 0; d < 4; d++)
                    {
                        Vector2Int n = new Vector2Int(x, y) + Steps[d];
                        bool inside = n.x >= 0 && n.x < 6 && n.y >= 0 && n.y < 4;
                        if (!inside) Assert.True(node.HasWall(d));
                        else Assert.Equal(node.HasWall(d), nodes[n.x * 4 + n.y].HasWall(d ^ 1));
                        if (!node.HasWall(d)) removed++;
                    }
                }
            // Each opening counts from both sides; 24 nodes joined as a tree have 23 openings,
            // hence 46.
            Assert.Equal(2 * 23, removed);
            // All 24 nodes reachable with only 23 openings means no loops, so there is one route
            // between any two nodes.
            Assert.Equal(24, Reachable(Vector2Int.zero, (c, d) => !nodes[c.x * 4 + c.y].HasWall(d)).Count);
        }
    }
}
