using System.Collections.Generic;
using UnityEngine;

public class AStarAgent : MonoBehaviour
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
        // This will find and store the path using A* algorithm
        path = AStarPathfinding(start, end);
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

    List<MazeNode> AStarPathfinding(MazeNode start, MazeNode end)
    {
        List<MazeNode> openList = new List<MazeNode>();
        List<MazeNode> closedList = new List<MazeNode>();
        Dictionary<MazeNode, MazeNode> cameFrom = new Dictionary<MazeNode, MazeNode>(); // Keeps track of the origin of each node
        Dictionary<MazeNode, float> gScore = new Dictionary<MazeNode, float>(); // G score (cost from start)
        Dictionary<MazeNode, float> fScore = new Dictionary<MazeNode, float>(); // F score = G score + H score (total cost)

        openList.Add(start);
        gScore[start] = 0;
        fScore[start] = Heuristic(start, end); // The total cost for the start node

        while (openList.Count > 0)
        {
            MazeNode current = GetLowestFScore(openList, fScore); // Get node with the lowest F score
            if (current == end)
            {
                return ReconstructPath(cameFrom, current); // If the end is reached, reconstruct the path
            }

            openList.Remove(current);
            closedList.Add(current);

            foreach (MazeNode neighbor in GetNeighbors(current))
            {
                if (closedList.Contains(neighbor))
                    continue; // Skip the neighbor if it's already evaluated

                float tentativeGScore = gScore[current] + 1; // G score is just the distance to move to the next node

                if (!openList.Contains(neighbor))
                {
                    openList.Add(neighbor); // Add neighbor to the open list if it's not already there
                }
                else if (tentativeGScore >= gScore.GetValueOrDefault(neighbor, float.MaxValue))
                {
                    continue; // If the new path isn't better, skip this neighbor
                }

                cameFrom[neighbor] = current; // Record where this node came from
                gScore[neighbor] = tentativeGScore; // Update G score
                fScore[neighbor] = gScore[neighbor] + Heuristic(neighbor, end); // Update F score
            }
        }

        return new List<MazeNode>(); // Return an empty list if no path is found
    }

    // Helper to get the node with the lowest F score from the open list
    MazeNode GetLowestFScore(List<MazeNode> openList, Dictionary<MazeNode, float> fScore)
    {
        MazeNode lowest = openList[0];
        foreach (MazeNode node in openList)
        {
            if (fScore.GetValueOrDefault(node, float.MaxValue) < fScore.GetValueOrDefault(lowest, float.MaxValue))
            {
                lowest = node; // Update the lowest if this node has a smaller F score
            }
        }
        return lowest;
    }

    // Get all valid neighbors for a node (those that aren't blocked by walls)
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

    // Heuristic function using Euclidean distance (A* uses this to guide decisions)
    float Heuristic(MazeNode a, MazeNode b)
    {
        // Use Euclidean distance for the heuristic estimate
        return Vector3.Distance(a.transform.position, b.transform.position);
    }

    // Reconstruct the path from the goal back to the start
    List<MazeNode> ReconstructPath(Dictionary<MazeNode, MazeNode> cameFrom, MazeNode current)
    {
        List<MazeNode> path = new List<MazeNode> { current };
        while (cameFrom.ContainsKey(current))
        {
            current = cameFrom[current]; // Move back to the previous node
            path.Insert(0, current); // Insert the node at the start of the path
        }
        return path;
    }
}
