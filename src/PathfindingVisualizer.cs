/*
 * Runs step-by-step A*, Dijkstra or breadth-first searches over the boolean grid in the maze
 * object's maze field (true is a wall) and draws each discovered cell and the final route as
 * tinted sprite markers. Buttons start each search as a coroutine, and the shared isRunning flag
 * makes presses ignored while one is in progress. Start and end cells are found after a short
 * delay following maze generation, and reset stops every coroutine, destroys all markers and
 * builds a new maze. All searches share the same neighbour rule, Cell records and the list-backed
 * PriorityQueue ordered by FCost.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine.UI;

public class PathfindingVisualizer : MonoBehaviour
{
    [Header("Core References")]
    public MazeGen mazeGenerator;
    public GameObject pathIndicatorPrefab;
    
    [Header("UI References")]
    public Button astarButton;
    public Button dijkstraButton;
    public Button bfsButton;
    public Button resetButton;
    public Button exitButton;
    
    [Header("Algorithm Settings")]
    public float pathfindingSpeed = 0.1f;
    public Color astarColor = Color.red;
    public Color dijkstraColor = Color.blue;
    public Color bfsColor = Color.green;
    
    private Vector2Int startPos;
    private Vector2Int endPos;
    /// <summary>
    /// Owns every marker this component creates, so both reset paths can destroy them.
    /// </summary>
    private List<GameObject> pathIndicators = new List<GameObject>();
    /// <summary>
    /// Set at the start of a search and cleared when it ends; only ResetVisualization clears it for
    /// a search that was stopped.
    /// </summary>
    private bool isRunning = false;

    void Start()
    {
        if (mazeGenerator == null)
        {
            Debug.LogError("MazeGenerator reference is missing! Please assign it in the inspector.");
            return;
        }

        SetupButtonListeners();
        // The search buttons rely on startPos and endPos, which this coroutine fills only after
        // its 0.1 second wait.
        StartCoroutine(InitializeAfterMazeGeneration());
    }

    private void SetupButtonListeners()
    {
        astarButton?.onClick.AddListener(() => StartCoroutine(VisualizeAStar()));
        dijkstraButton?.onClick.AddListener(() => StartCoroutine(VisualizeDijkstra()));
        bfsButton?.onClick.AddListener(() => StartCoroutine(VisualizeBFS()));
        resetButton?.onClick.AddListener(ResetVisualization);
        exitButton?.onClick.AddListener(() => UnityEngine.SceneManagement.SceneManager.LoadScene("GameModes"));
    }

    void FindStartAndEndPoints()
    {
        if (mazeGenerator == null || mazeGenerator.maze == null)
        {
            Debug.LogError("Maze not properly initialized!");
            return;
        }

        bool foundStart = false;
        bool foundEnd = false;

        // Find start point (the open passage in the bottom row)
        for (int x = 0; x < mazeGenerator.maze.GetLength(0); x++)
        {
            if (!mazeGenerator.maze[x, 0])
            {
                startPos = new Vector2Int(x, 0);
                foundStart = true;
                Debug.Log($"Found start at: {startPos}");
                break;
            }
        }

        // Find end point (the open passage in the top row)
        int height = mazeGenerator.maze.GetLength(1);
        for (int x = 0; x < mazeGenerator.maze.GetLength(0); x++)
        {
            if (!mazeGenerator.maze[x, height - 1])
            {
                endPos = new Vector2Int(x, height - 1);
                foundEnd = true;
                Debug.Log($"Found end at: {endPos}");
                break;
            }
        }

        // On failure startPos and endPos keep their previous values, and no start or end markers
        // are drawn.
        if (!foundStart || !foundEnd)
        {
            Debug.LogError("Could not find valid start or end points in the maze!");
            return;
        }

        CreatePathIndicator(startPos, Color.green, 1);
        CreatePathIndicator(endPos, Color.red, 1);
    }

    IEnumerator VisualizeAStar()
    {
        if (isRunning) yield break;
        isRunning = true;

        List<Vector2Int> visited = new List<Vector2Int>();
        PriorityQueue<Cell> openSet = new PriorityQueue<Cell>();
        Dictionary<Vector2Int, Cell> cellMap = new Dictionary<Vector2Int, Cell>();
        
        Cell startCell = new Cell(startPos)
        {
            GCost = 0,
            HCost = ManhattanDistance(startPos, endPos)
        };
        openSet.Enqueue(startCell);
        cellMap[startPos] = startCell;

        while (openSet.Count > 0)
        {
            // Dequeue returns the cell with the lowest GCost + HCost, so the cell expanded next is
            // the most promising one. For example, a cell at (1,0) with goal (4,3) has HCost 6.
            Cell current = openSet.Dequeue();
            visited.Add(current.Position);

            if (current.Position == endPos)
            {
                // The path is drawn by a separate coroutine, so isRunning is cleared right away
                // and another search can start while the route is still appearing.
                StartCoroutine(VisualizePath(GetPath(current), astarColor));
                isRunning = false;
                yield break;
            }

            foreach (Vector2Int next in GetNeighbors(current.Position))
            {
                float newGCost = current.GCost + 1; // Moving to adjacent cell costs 1

                // New cells start with GCost float.MaxValue, so the first route found to any cell
                // always passes the comparison below.
                if (!cellMap.ContainsKey(next))
                {
                    cellMap[next] = new Cell(next);
                }

                Cell neighbor = cellMap[next];
                if (newGCost < neighbor.GCost)
                {
                    neighbor.Parent = current;
                    neighbor.GCost = newGCost;
                    neighbor.HCost = ManhattanDistance(next, endPos);

                    // Contains matches by Position, so a cell already waiting in the queue is not
                    // added twice, and no marker is drawn for it again.
                    if (!openSet.Contains(neighbor))
                    {
                        openSet.Enqueue(neighbor);
                        CreatePathIndicator(next, astarColor, 0.3f);
                        // Pauses only after a new cell is queued, so the search moves at one
                        // discovered cell per pathfindingSpeed seconds.
                        yield return new WaitForSeconds(pathfindingSpeed);
                    }
                }
            }
        }
        
        isRunning = false;
    }

    IEnumerator VisualizeDijkstra()
    {
        if (isRunning) yield break;
        isRunning = true;

        PriorityQueue<Cell> openSet = new PriorityQueue<Cell>();
        Dictionary<Vector2Int, Cell> cellMap = new Dictionary<Vector2Int, Cell>();
        
        // HCost stays 0 for every Dijkstra cell, so FCost equals GCost and the queue orders cells
        // by distance from the start alone.
        Cell startCell = new Cell(startPos)
        {
            GCost = 0
        };
        openSet.Enqueue(startCell);
        cellMap[startPos] = startCell;

        while (openSet.Count > 0)
        {
            Cell current = openSet.Dequeue();

            if (current.Position == endPos)
            {
                StartCoroutine(VisualizePath(GetPath(current), dijkstraColor));
                isRunning = false;
                yield break;
            }

            foreach (Vector2Int next in GetNeighbors(current.Position))
            {
                float newGCost = current.GCost + 1;

                if (!cellMap.ContainsKey(next))
                {
                    cellMap[next] = new Cell(next);
                }

                Cell neighbor = cellMap[next];
                if (newGCost < neighbor.GCost)
                {
                    neighbor.Parent = current;
                    neighbor.GCost = newGCost;

                    if (!openSet.Contains(neighbor))
                    {
                        openSet.Enqueue(neighbor);
                        CreatePathIndicator(next, dijkstraColor, 0.3f);
                        yield return new WaitForSeconds(pathfindingSpeed);
                    }
                }
            }
        }
        
        isRunning = false;
    }

    IEnumerator VisualizeBFS()
    {
        if (isRunning) yield break;
        isRunning = true;

        Queue<Cell> queue = new Queue<Cell>();
        // Cells are marked when they are queued, not when they are dequeued, so each cell enters
        // the queue at most once and its Parent is its first discoverer, which gives a shortest
        // route in steps.
        Dictionary<Vector2Int, Cell> visited = new Dictionary<Vector2Int, Cell>();

        Cell startCell = new Cell(startPos);
        queue.Enqueue(startCell);
        visited[startPos] = startCell;

        while (queue.Count > 0)
        {
            Cell current = queue.Dequeue();

            if (current.Position == endPos)
            {
                StartCoroutine(VisualizePath(GetPath(current), bfsColor));
                isRunning = false;
                yield break;
            }

            foreach (Vector2Int next in GetNeighbors(current.Position))
            {
                if (!visited.ContainsKey(next))
                {
                    Cell newCell = new Cell(next)
                    {
                        Parent = current
                    };
                    queue.Enqueue(newCell);
                    visited[next] = newCell;
                    CreatePathIndicator(next, bfsColor, 0.3f);
                    yield return new WaitForSeconds(pathfindingSpeed);
                }
            }
        }
        
        isRunning = false;
    }

    private void ResetVisualization()
    {
        // Stops any running search and any path drawing. The stopped coroutine never reaches its
        // own isRunning = false, so the flag is cleared here.
        StopAllCoroutines();
        isRunning = false;
        
        foreach (var indicator in pathIndicators)
        {
            Destroy(indicator);
        }
        pathIndicators.Clear();
        
        if (mazeGenerator != null)
        {
            mazeGenerator.GenerateNewMaze();
            StartCoroutine(InitializeAfterMazeGeneration());
        }
        else
        {
            Debug.LogError("MazeGenerator reference is missing!");
        }
    }

    private IEnumerator InitializeAfterMazeGeneration()
    {
        // Waits 0.1 seconds before it clears markers and looks for the start and end cells.
        yield return new WaitForSeconds(0.1f);
        foreach (var indicator in pathIndicators)
        {
            Destroy(indicator);
        }
        pathIndicators.Clear();
        FindStartAndEndPoints();
    }

    private List<Vector2Int> GetNeighbors(Vector2Int pos)
    {
        List<Vector2Int> neighbors = new List<Vector2Int>();
        // Directions are tried up, right, down, left. This order decides which of several
        // equal-cost cells is queued first.
        Vector2Int[] directions = { 
            new Vector2Int(0, 1), 
            new Vector2Int(1, 0), 
            new Vector2Int(0, -1), 
            new Vector2Int(-1, 0) 
        };

        foreach (var dir in directions)
        {
            Vector2Int neighbor = pos + dir;
            if (IsValidPosition(neighbor))
            {
                neighbors.Add(neighbor);
            }
        }

        return neighbors;
    }

    private bool IsValidPosition(Vector2Int pos)
    {
        if (mazeGenerator == null || mazeGenerator.maze == null)
            return false;
            
        // A position is usable only when it is inside both array dimensions and its maze entry is
        // false.
        return pos.x >= 0 && pos.x < mazeGenerator.maze.GetLength(0) &&
               pos.y >= 0 && pos.y < mazeGenerator.maze.GetLength(1) &&
               !mazeGenerator.maze[pos.x, pos.y];
    }

    private float ManhattanDistance(Vector2Int a, Vector2Int b)
    {
        return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y);
    }

    private List<Vector2Int> GetPath(Cell endCell)
    {
        List<Vector2Int> path = new List<Vector2Int>();
        // The start cell has no Parent, so the walk stops there. Reversing puts the route in order
        // from start to end.
        Cell currentCell = endCell;
        
        while (currentCell != null)
        {
            path.Add(currentCell.Position);
            currentCell = currentCell.Parent;
        }
        
        path.Reverse();
        return path;
    }

    IEnumerator VisualizePath(List<Vector2Int> path, Color color)
    {
        foreach (var pos in path)
        {
            CreatePathIndicator(pos, color, 1f);
            yield return new WaitForSeconds(pathfindingSpeed);
        }
    }

    private void CreatePathIndicator(Vector2Int position, Color color, float alpha)
    {
        // Centres the grid on this object's local origin. For example, width 10 with cellSize 1
        // gives an offset of -5, so cell x = 3 lands at -2.
        float mazeWidth = mazeGenerator.width * mazeGenerator.cellSize;
        float mazeHeight = mazeGenerator.height * mazeGenerator.cellSize;
        
        float offsetX = -mazeWidth / 2;
        float offsetY = -mazeHeight / 2;

        float xPos = position.x * mazeGenerator.cellSize + offsetX;
        float yPos = position.y * mazeGenerator.cellSize + offsetY;

        Vector3 pos = new Vector3(xPos, yPos, 0);
        
        GameObject indicator = Instantiate(pathIndicatorPrefab, pos, Quaternion.identity, transform);
        // Markers are half a cell wide, so the maze lines stay visible around them.
        indicator.transform.localScale = new Vector3(mazeGenerator.cellSize * 0.5f, mazeGenerator.cellSize * 0.5f, 1);
        
        SpriteRenderer renderer = indicator.GetComponent<SpriteRenderer>();
        if (renderer != null)
        {
            // Color is a struct, so setting alpha here does not change the caller's colour fields.
            color.a = alpha;
            renderer.color = color;
            renderer.sortingOrder = 1; // Ensure indicators are above the maze
        }
        
        pathIndicators.Add(indicator);
    }
}

/// <summary>
/// A sorted list stands in for a heap: Enqueue sorts the whole list by FCost, and Dequeue takes
/// index 0, the lowest value. List.Sort is not stable, so the order among equal FCost values is not
/// fixed.
/// </summary>
public class PriorityQueue<T> where T : Cell
{
    private List<T> data;

    public int Count => data.Count;

    public PriorityQueue()
    {
        data = new List<T>();
    }

    public void Enqueue(T item)
    {
        data.Add(item);
        data.Sort((a, b) => a.FCost.CompareTo(b.FCost));
    }

    public T Dequeue()
    {
        if (data.Count == 0)
            throw new System.InvalidOperationException("Queue is empty");
        
        T item = data[0];
        // Throws when the queue is empty, so callers check Count first, as every loop in the
        // searches does.
        data.RemoveAt(0);
        return item;
    }

    public bool Contains(T item)
    {
        // Compares by Position rather than by reference, so a different Cell object at the same
        // grid position counts as present.
        return data.Any(x => x.Position == item.Position);
    }
}

public class Cell
{
    public Vector2Int Position { get; set; }
    public float GCost { get; set; }
    public float HCost { get; set; }
    public float FCost => GCost + HCost;
    public Cell Parent { get; set; }

    public Cell(Vector2Int pos)
    {
        Position = pos;
        // float.MaxValue marks a cell that no route has reached yet.
        GCost = float.MaxValue;
        HCost = 0;
        Parent = null;
    }
}
