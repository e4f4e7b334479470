/*
 * The map that Pathfinding searches: square nodes of nodeSize covering worldSize, centred on the
 * given point. A node is unwalkable when a collider on the unwalkable layers overlaps it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Grid
{
    Node[,] grid;
    Vector2 worldBottomLeft;
    float nodeSize;
    int gridSizeX, gridSizeY;

    public Grid(Vector2 centre, Vector2 worldSize, float nodeSize, LayerMask unwalkableMask)
    {
        this.nodeSize = nodeSize;
        gridSizeX = Mathf.RoundToInt(worldSize.x / nodeSize);
        gridSizeY = Mathf.RoundToInt(worldSize.y / nodeSize);
        worldBottomLeft = centre - worldSize / 2;
        grid = new Node[gridSizeX, gridSizeY];

        for (int x = 0; x < gridSizeX; x++)
        {
            for (int y = 0; y < gridSizeY; y++)
            {
                Vector2 worldPoint = worldBottomLeft + new Vector2(x + 0.5f, y + 0.5f) * nodeSize;
                bool walkable = Physics2D.OverlapBox(worldPoint, Vector2.one * nodeSize, 0, unwalkableMask) == null;
                grid[x, y] = new Node(walkable, worldPoint, x, y);
            }
        }
    }

    public int MaxSize => gridSizeX * gridSizeY;

    /// <summary>The node under a world position, or null off the grid.</summary>
    public Node NodeFromWorldPoint(Vector2 worldPosition)
    {
        int x = Mathf.FloorToInt((worldPosition.x - worldBottomLeft.x) / nodeSize);
        int y = Mathf.FloorToInt((worldPosition.y - worldBottomLeft.y) / nodeSize);
        if (x < 0 || x >= gridSizeX || y < 0 || y >= gridSizeY)
        {
            return null;
        }
        return grid[x, y];
    }

    // The four nodes beside a node; steps are straight so a path never cuts a wall's corner.
    public List<Node> GetNeighbours(Node node)
    {
        List<Node> neighbours = new List<Node>();
        int[] dx = { 1, -1, 0, 0 };
        int[] dy = { 0, 0, 1, -1 };

        for (int i = 0; i < 4; i++)
        {
            int checkX = node.gridX + dx[i];
            int checkY = node.gridY + dy[i];
            if (checkX >= 0 && checkX < gridSizeX && checkY >= 0 && checkY < gridSizeY)
            {
                neighbours.Add(grid[checkX, checkY]);
            }
        }
        return neighbours;
    }
}
