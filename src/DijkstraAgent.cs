using System.Collections.Generic;
using UnityEngine;

public class DijkstraAgent : MonoBehaviour
{
    [SerializeField] private float moveSpeed = 5f; // Speed at which the agent moves
    private MazeGenerator mazeGenerator;
    private List<MazeNode> mazeNodes;
    private MazeNode startNode;
    private MazeNode endNode;
    private List<MazeNode> path; // Store the path to follow
    private int currentPathIndex;

    public void Initialize(MazeGenerator mazeGenerator, MazeNode startNode, MazeNode endNode)
    {
        this.mazeGenerator = mazeGenerator;
        this.mazeNodes = mazeGenerator.GetMazeNodes();
        this.startNode = startNode;
        this.endNode = endNode;

        // Calculate the path immediately and store it
        CalculatePath(startNode, endNode);

        // Start moving along the calculated path
        StartCoroutine(MoveAlongPath());
    }

    void CalculatePath(MazeNode start, MazeNode end)
    {
        // This will find and store the path using Dijkstra algorithm
        path = DijkstraPathfinding(start, end);
    }

    System.Collections.IEnumerator MoveAlongPath()
    {
        if (path == null || path.Count == 0) yield break; // Safety check for path

        currentPathIndex = 0;

        // Move through each node in the path
        while (currentPathIndex < path.Count)
        {
            Vector3 targetPosition = path[currentPathIndex].transform.position;

            targetPosition.y = transform.position.y; // Maintain a constant height

            // Move towards the target node
            while (Vector3.Distance(transform.position, targetPosition) > 0.01f) // Small tolerance for movement precision
            {
                transform.position = Vector3.MoveTowards(transform.position, targetPosition, moveSpeed * Time.deltaTime);
                yield return null; // Wait until the next frame
            }

            currentPathIndex++;

            yield return null; // Ensure one frame is passed before proceeding to the next node
        }
    }

    List<MazeNode> DijkstraPathfinding(MazeNode start, MazeNode end)
    {
        Dictionary<MazeNode, float> distances = new Dictionary<MazeNode, float>();
        Dictionary<MazeNode, MazeNode> previousNodes = new Dictionary<MazeNode, MazeNode>();
        List<MazeNode> unvisited = new List<MazeNode>();

        // Initialize distances and unvisited list
        foreach (var node in mazeNodes)
        {
            distances[node] = float.MaxValue;
            unvisited.Add(node);
        }

        distances[start] = 0;

        while (unvisited.Count > 0)
        {
            MazeNode current = GetNodeWithMinDistance(unvisited, distances);
            if (current == null || current == end) break;

            unvisited.Remove(current);

            // Get valid neighbors based on wall presence
            foreach (var neighbor in GetNeighbors(current))
            {
                if (!unvisited.Contains(neighbor)) continue;

                float newDistance = distances[current] + 1; // Distance between adjacent nodes is 1
                if (newDistance < distances[neighbor])
                {
                    distances[neighbor] = newDistance;
                    previousNodes[neighbor] = current;
                }
            }
        }

        return previousNodes.ContainsKey(end) ? ReconstructPath(previousNodes, start, end) : new List<MazeNode>(); // Empty if the end is unreachable
    }

    MazeNode GetNodeWithMinDistance(List<MazeNode> nodes, Dictionary<MazeNode, float> distances)
    {
        float min = float.MaxValue;
        MazeNode minNode = null;

        foreach (var node in nodes)
        {
            if (distances[node] < min)
            {
                min = distances[node];
                minNode = node;
            }
        }

        return minNode;
    }

    List<MazeNode> GetNeighbors(MazeNode node)
    {
        List<MazeNode> neighbors = new List<MazeNode>();
        int index = mazeNodes.IndexOf(node);
        int x = index / mazeGenerator.mazeSize.y;
        int y = index % mazeGenerator.mazeSize.y;

        // Check for available moves (right, left, up, down)
        if (x < mazeGenerator.mazeSize.x - 1 && !node.HasWall(0)) // Move right
            neighbors.Add(mazeNodes[GetNodeIndex(x + 1, y)]);
        if (x > 0 && !node.HasWall(1)) // Move left
            neighbors.Add(mazeNodes[GetNodeIndex(x - 1, y)]);
        if (y < mazeGenerator.mazeSize.y - 1 && !node.HasWall(2)) // Move up
            neighbors.Add(mazeNodes[GetNodeIndex(x, y + 1)]);
        if (y > 0 && !node.HasWall(3)) // Move down
            neighbors.Add(mazeNodes[GetNodeIndex(x, y - 1)]);

        return neighbors;
    }

    // Helper to calculate the index from x, y coordinates
    int GetNodeIndex(int x, int y)
    {
        return x * mazeGenerator.mazeSize.y + y;
    }

    // Reconstruct the path from the goal back to the start
    List<MazeNode> ReconstructPath(Dictionary<MazeNode, MazeNode> previousNodes, MazeNode start, MazeNode end)
    {
        List<MazeNode> path = new List<MazeNode>();
        var currentNode = end;
        while (currentNode != null)
        {
            path.Insert(0, currentNode); // Insert at the beginning of the list
            previousNodes.TryGetValue(currentNode, out currentNode); // Move to the previous node

            if (currentNode == start) // Stop when the start is reached
            {
                path.Insert(0, start);
                break;
            }
        }
        return path;
    }
}
