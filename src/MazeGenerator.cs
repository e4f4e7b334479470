/*
 * Builds the agents' maze: mazeSize.x by mazeSize.y nodes laid on the x-z plane and listed column
 * by column, so the node at (x, y) is at index x * mazeSize.y + y. A randomized depth-first walk
 * removes walls until every node is reachable by exactly one path. Start then gives every agent in
 * the scene the maze, its first node and its last node.
 */
using System.Collections.Generic;
using UnityEngine;

public class MazeGenerator : MonoBehaviour
{
    [SerializeField] private MazeNode nodePrefab;
    [SerializeField] private float nodeSize = 1f;
    public Vector2Int mazeSize = new Vector2Int(10, 10);

    private readonly List<MazeNode> nodes = new List<MazeNode>();

    private void Start()
    {
        for (int x = 0; x < mazeSize.x; x++)
        {
            for (int y = 0; y < mazeSize.y; y++)
            {
                nodes.Add(Instantiate(nodePrefab, new Vector3(x, 0, y) * nodeSize, Quaternion.identity, transform));
            }
        }

        CarveMaze();

        MazeNode startNode = nodes[0];
        MazeNode endNode = nodes[nodes.Count - 1];
        foreach (AStarAgent agent in FindObjectsOfType<AStarAgent>()) agent.Initialize(this, startNode, endNode);
        foreach (BFSAgent agent in FindObjectsOfType<BFSAgent>()) agent.Initialize(this, startNode, endNode);
        foreach (DijkstraAgent agent in FindObjectsOfType<DijkstraAgent>()) agent.Initialize(this, startNode, endNode);
    }

    public List<MazeNode> GetMazeNodes()
    {
        return nodes;
    }

    private void CarveMaze()
    {
        // Indexed like MazeNode's walls: right, left, up, down; a step's opposite is its index ^ 1.
        Vector2Int[] steps = { Vector2Int.right, Vector2Int.left, Vector2Int.up, Vector2Int.down };
        HashSet<Vector2Int> visited = new HashSet<Vector2Int> { Vector2Int.zero };
        Stack<Vector2Int> stack = new Stack<Vector2Int>();
        stack.Push(Vector2Int.zero);

        while (stack.Count > 0)
        {
            Vector2Int current = stack.Peek();
            List<int> open = new List<int>();
            for (int direction = 0; direction < steps.Length; direction++)
            {
                Vector2Int next = current + steps[direction];
                if (next.x >= 0 && next.x < mazeSize.x && next.y >= 0 && next.y < mazeSize.y && !visited.Contains(next))
                {
                    open.Add(direction);
                }
            }

            if (open.Count == 0)
            {
                stack.Pop(); // Back up when every neighbour is visited
                continue;
            }

            int chosen = open[Random.Range(0, open.Count)];
            Vector2Int neighbour = current + steps[chosen];
            NodeAt(current).RemoveWall(chosen);
            NodeAt(neighbour).RemoveWall(chosen ^ 1);
            visited.Add(neighbour);
            stack.Push(neighbour);
        }
    }

    private MazeNode NodeAt(Vector2Int cell)
    {
        return nodes[cell.x * mazeSize.y + cell.y];
    }
}
