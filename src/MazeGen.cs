/*
 * Builds a random grid maze in which true marks a wall, then turns it into tiles. GenerateNewMaze
 * forces odd dimensions, fills everything with wall and carves a spanning tree by recursive
 * backtracking through odd-coordinate cells. It then runs a capped number of extra carving
 * attempts between distant cells, opens one gap in the bottom and top borders and replaces the
 * child objects with prefabs. The maze array and visitedCells are rebuilt on every call, so the
 * method can be called again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MazeGen : MonoBehaviour
{
    public int width = 20;
    public int height = 20;
    public float cellSize = 1f;
    public GameObject wallPrefab;
    public GameObject floorPrefab;
    public int alternativePathCount = 2;

    public bool[,] maze;
    private List<Vector2Int> visitedCells;

    void Start()
    {
        GenerateNewMaze();
    }

    public void GenerateNewMaze()
    {
        // Odd sizes keep walls on every border with cells on odd indices: 20 becomes 21, giving
        // cells 1, 3, …, 19; the widened value is stored.
        width = (width % 2 == 0) ? width + 1 : width;
        height = (height % 2 == 0) ? height + 1 : height;

        maze = new bool[width, height];
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                maze[x, y] = true;
            }
        }

        visitedCells = new List<Vector2Int>();

        // Random.Range on ints excludes the maximum, so with width 21 it picks 0..9, which maps to
        // odd x 1..19.
        Vector2Int startPos = new Vector2Int(
            UnityEngine.Random.Range(0, (width - 1) / 2) * 2 + 1,
            UnityEngine.Random.Range(0, (height - 1) / 2) * 2 + 1
        );

        GeneratePath(startPos);

        for (int i = 0; i < alternativePathCount; i++)
        {
            CreateAlternativePathCarefully();
        }

        CreateEntranceAndExit();
        CreateMazeObjects();
    }

    private void GeneratePath(Vector2Int currentPos)
    {
        maze[currentPos.x, currentPos.y] = false;
        visitedCells.Add(currentPos);

        List<Vector2Int> directions = new List<Vector2Int>
    {
        new Vector2Int(0, 2),
        new Vector2Int(2, 0),
        new Vector2Int(0, -2),
        new Vector2Int(-2, 0)
    };

        // Removing a random entry each pass tries all four directions in shuffled order; the
        // two-cell step reaches the next cell and its half step is the wall between.
        while (directions.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, directions.Count);
            Vector2Int direction = directions[index];
            directions.RemoveAt(index);

            Vector2Int newPos = currentPos + direction;

            if (IsInBounds(newPos) && maze[newPos.x, newPos.y])
            {
                maze[currentPos.x + direction.x / 2, currentPos.y + direction.y / 2] = false;
                maze[newPos.x, newPos.y] = false;
                GeneratePath(newPos);
            }
        }
    }

    private bool IsInBounds(Vector2Int pos)
    {
        // Strict bounds leave the outermost rows and columns uncarved, so the outer wall stays
        // whole.
        return pos.x > 0 && pos.x < width - 1 && pos.y > 0 && pos.y < height - 1;
    }

    private void CreateAlternativePathCarefully()
    {
        if (visitedCells.Count < 2) return;

        int attempts = 100;
        while (attempts > 0)
        {
            int startIndex = UnityEngine.Random.Range(0, visitedCells.Count);
            int endIndex = UnityEngine.Random.Range(0, visitedCells.Count);

            Vector2Int startCell = visitedCells[startIndex];
            Vector2Int endCell = visitedCells[endIndex];

            // Euclidean distance must exceed 5: (1,1) and (7,1) are 6 apart and qualify, while
            // (1,1) and (5,1) do not.
            if (Vector2Int.Distance(startCell, endCell) > 5 && startCell.x % 2 == 1 && startCell.y % 2 == 1 && endCell.x % 2 == 1 && endCell.y % 2 == 1)
            {
                // Stops after the first successful carve; otherwise up to 100 random pairs are
                // tried and nothing may be carved.
                if (TryCreateGridBasedPath(startCell, endCell))
                    break;
            }
            attempts--;
        }
    }

    private bool TryCreateGridBasedPath(Vector2Int start, Vector2Int end)
    {
        Vector2Int[] directions = { new Vector2Int(2, 0), new Vector2Int(-2, 0), new Vector2Int(0, 2), new Vector2Int(0, -2) };

        Queue<Vector2Int> queue = new Queue<Vector2Int>();
        Dictionary<Vector2Int, Vector2Int> cameFrom = new Dictionary<Vector2Int, Vector2Int>();

        queue.Enqueue(start);
        // cameFrom doubles as the visited set, and mapping the start to itself gives the
        // backtracking loop its stop point.
        cameFrom[start] = start;

        bool pathFound = false;

        while (queue.Count > 0)
        {
            Vector2Int current = queue.Dequeue();

            if (current == end)
            {
                pathFound = true;
                break;
            }

            foreach (Vector2Int dir in directions)
            {
                Vector2Int next = current + dir;

                if (IsInBounds(next) && !cameFrom.ContainsKey(next))
                {
                    if (maze[current.x + dir.x / 2, current.y + dir.y / 2] || next == end)
                    {
                        queue.Enqueue(next);
                        cameFrom[next] = current;
                    }
                }
            }
        }

        if (pathFound)
        {
            Vector2Int current = end;
            while (current != start)
            {
                maze[current.x, current.y] = false;
                Vector2Int prev = cameFrom[current];
                // The midpoint of two cells two apart is the wall between them: (5,3) and (3,3)
                // give (4,3).
                maze[(current.x + prev.x) / 2, (current.y + prev.y) / 2] = false;
                current = prev;
            }
            return true;
        }
        return false;
    }

    private void CreateEntranceAndExit()
    {
        for (int x = 1; x < width - 1; x += 2)
        {
            // Opens the border below the first open cell scanning left to right; the exit scans
            // the top cell row right to left.
            if (!maze[x, 1])
            {
                maze[x, 0] = false;
                break;
            }
        }

        for (int x = width - 2; x > 0; x -= 2)
        {
            if (!maze[x, height - 2])
            {
                maze[x, height - 1] = false;
                break;
            }
        }
    }

    private void CreateMazeObjects()
    {
        // Old tiles are destroyed first so regeneration does not stack a second maze; Destroy
        // takes effect at the end of the frame.
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }

        float totalWidth = width * cellSize;
        float totalHeight = height * cellSize;
        // Instantiate with a parent takes a world position, so the grid is centred on the world
        // origin: 21 cells of size 1 span -10.5 to 9.5.
        float startX = -totalWidth / 2f;
        float startY = -totalHeight / 2f;

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                Vector3 position = new Vector3(
                    x * cellSize + startX,
                    y * cellSize + startY,
                    0
                );

                GameObject prefab = maze[x, y] ? wallPrefab : floorPrefab;
                GameObject obj = Instantiate(prefab, position, Quaternion.identity, transform);
                obj.transform.localScale = Vector3.one * cellSize;
            }
        }
    }
}
