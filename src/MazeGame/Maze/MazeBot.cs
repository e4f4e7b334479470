/*
 * Guides a bot along a shortest route through a 1-based maze grid using Dijkstra's search over
 * SimplePriorityQueue, a binary min-heap keyed by each PathNode's Distance. Start finds the
 * MazeGenerator, and InitializeBot puts the bot at the world origin, where cell (1, 1) maps, then
 * computes the path. Update moves the transform toward each cell's world position, ((x - 1) *
 * CellSize, (y - 1) * CellSize), and reports GameManager.OnMazeCompleted(false) after the last
 * cell. A cell is a wall when a physics overlap on the "Wall" layer finds a collider there.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MazeGame.Maze
{
    public class MazeBot : MonoBehaviour
    {
        [Header("Bot Settings")]
        [SerializeField] private float moveSpeed = 5f;
        [SerializeField] private float nodeReachedThreshold = 0.1f;
        [SerializeField] private float botSize = 0.8f;

        private MazeGenerator mazeGenerator;
        private Vector2Int currentNode;
        private List<Vector2Int> pathToEnd;
        private int currentPathIndex;
        private bool isMoving;
        private Vector2 targetPosition;
        private SpriteRenderer spriteRenderer;
        private CircleCollider2D circleCollider;
        private Rigidbody2D rb;

        private void Awake()
        {
            // Each component is configured only if it is already present; none are added here.
            spriteRenderer = GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                spriteRenderer.transform.localScale = new Vector3(botSize, botSize, 1);
            }

            circleCollider = GetComponent<CircleCollider2D>();
            if (circleCollider != null)
            {
                circleCollider.radius = 0.4f;
            }

            rb = GetComponent<Rigidbody2D>();
            if (rb != null)
            {
                rb.gravityScale = 0;
                rb.constraints = RigidbodyConstraints2D.FreezeRotation;
                rb.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
            }
        }

        private void Start()
        {
            // Looked up on this object or a parent; FindPathToEnd and the cell mapping read its
            // MazeWidth, MazeHeight and CellSize.
            mazeGenerator = GetComponentInParent<MazeGenerator>();
            InitializeBot();
        }

        private void InitializeBot()
        {
            // Start at the entrance (1,1)
            currentNode = new Vector2Int(1, 1);
            // The world origin is where cell (1, 1) maps, so the bot starts on the first path
            // cell.
            transform.position = new Vector3(0, 0, 0);
            
            // Calculate the shortest path
            pathToEnd = FindPathToEnd();
            currentPathIndex = 0;
            // isMoving is set even for an empty path; Update then returns because currentPathIndex
            // 0 is not below a Count of 0.
            isMoving = true;

            if (pathToEnd.Count > 0)
            {
                SetNextTarget();
            }
        }

        private List<Vector2Int> FindPathToEnd()
        {
            // visited holds the one PathNode for each discovered cell, and the heap and the path
            // rebuild share these objects.
            Dictionary<Vector2Int, PathNode> visited = new Dictionary<Vector2Int, PathNode>();
            SimplePriorityQueue queue = new SimplePriorityQueue();
            
            Vector2Int start = new Vector2Int(1, 1);
            Vector2Int end = new Vector2Int(mazeGenerator.MazeWidth, mazeGenerator.MazeHeight);
            
            PathNode startNode = new PathNode(start, 0);
            visited[start] = startNode;
            queue.Enqueue(startNode);

            while (queue.Count > 0)
            {
                // Dequeue yields the smallest Distance; with unit step costs the goal's Distance
                // is final when it is dequeued, so the loop stops there.
                PathNode current = queue.Dequeue();
                
                // Found the end
                if (current.Position == end)
                    break;

                // Check adjacent cells
                foreach (Vector2Int dir in new[] {
                    new Vector2Int(0, 1),  // North
                    new Vector2Int(1, 0),  // East
                    new Vector2Int(0, -1), // South
                    new Vector2Int(-1, 0)  // West
                })
                {
                    // Neighbours are visited north, east, south, west.
                    Vector2Int checkPos = current.Position + dir;
                    
                    // Check if position is valid and not a wall
                    if (IsValidPosition(checkPos) && !IsWall(checkPos))
                    {
                        // Every step costs 1, so Distance counts cells from the start: (1, 1) has
                        // 0 and its neighbours 1.
                        float newDistance = current.Distance + 1;

                        // A first sighting records the node and pushes it; a later, strictly
                        // shorter route rewrites Distance and Previous on the same object and
                        // sifts it up in the heap.
                        if (!visited.ContainsKey(checkPos))
                        {
                            PathNode node = new PathNode(checkPos, newDistance, current);
                            visited[checkPos] = node;
                            queue.Enqueue(node);
                        }
                        else if (newDistance < visited[checkPos].Distance)
                        {
                            visited[checkPos].Distance = newDistance;
                            visited[checkPos].Previous = current;
                            queue.UpdatePriority(visited[checkPos]);
                        }
                    }
                }
            }

            // Reconstruct path
            List<Vector2Int> path = new List<Vector2Int>();
            // If the goal is unreachable it is not in visited, and an empty list is returned;
            // otherwise Previous links are followed back to the start and reversed, so the list
            // runs from (1, 1) to the goal.
            if (visited.ContainsKey(end))
            {
                PathNode current = visited[end];
                while (current != null)
                {
                    path.Add(current.Position);
                    current = current.Previous;
                }
                path.Reverse();
            }

            return path;
        }

        private bool IsValidPosition(Vector2Int pos)
        {
            // Inclusive 1-based bounds; FindPathToEnd calls this before IsWall, which has no
            // bounds check of its own.
            return pos.x >= 1 && pos.x <= mazeGenerator.MazeWidth &&
                   pos.y >= 1 && pos.y <= mazeGenerator.MazeHeight;
        }

        /// <summary>
        /// Probes a 0.5 by 0.5 box at the cell's world position on the Wall layer, e.g. with
        /// CellSize 1 cell (4, 2) is probed at (3, 1).
        /// </summary>
        private bool IsWall(Vector2Int pos)
        {
            // Check for wall in the maze
            Collider2D hit = Physics2D.OverlapBox(
                new Vector2((pos.x - 1) * mazeGenerator.CellSize, (pos.y - 1) * mazeGenerator.CellSize),
                new Vector2(0.5f, 0.5f),
                0,
                LayerMask.GetMask("Wall")
            );

            return hit != null;
        }

        private void Update()
        {
            // Nothing runs before a target exists or after the final cell.
            if (!isMoving || currentPathIndex >= pathToEnd.Count)
                return;

            // Move towards target position
            Vector2 currentPosition = transform.position;
            float step = moveSpeed * Time.deltaTime;
            // MoveTowards advances at most moveSpeed * deltaTime and never overshoots the target.
            transform.position = Vector2.MoveTowards(currentPosition, targetPosition, step);

            // Check if reached current target
            float distanceToTarget = Vector2.Distance(transform.position, targetPosition);
            // Within nodeReachedThreshold the next cell becomes the target; after the last one
            // isMoving turns false, so OnReachedEnd fires once.
            if (distanceToTarget < nodeReachedThreshold)
            {
                currentPathIndex++;
                if (currentPathIndex < pathToEnd.Count)
                {
                    SetNextTarget();
                }
                else
                {
                    isMoving = false;
                    OnReachedEnd();
                }
            }
        }

        private void SetNextTarget()
        {
            // Callers invoke this only with currentPathIndex below pathToEnd.Count.
            Vector2Int nextNode = pathToEnd[currentPathIndex];
            targetPosition = new Vector2(
                (nextNode.x - 1) * mazeGenerator.CellSize,
                (nextNode.y - 1) * mazeGenerator.CellSize
            );
        }

        private void OnReachedEnd()
        {
            // Notify GameManager
            Debug.Log("Bot reached the end!");
            GameManager gameManager = FindObjectOfType<GameManager>();
            if (gameManager != null)
            {
                // Passes false, as AStarMazeBot does.
                gameManager.OnMazeCompleted(false);
            }
        }

        // Helper class for shortest-path search
        public class PathNode
        {
            public Vector2Int Position { get; set; }
            public float Distance { get; set; }
            public PathNode Previous { get; set; }

            /// <summary>
            /// Distance defaults to float.MaxValue; the start node is built without a Previous, and
            /// that null ends the path rebuild.
            /// </summary>
            public PathNode(Vector2Int pos, float dist = float.MaxValue, PathNode prev = null)
            {
                Position = pos;
                Distance = dist;
                Previous = prev;
            }
        }
    }

    /// <summary>
    /// Binary min-heap stored in a list: the node at index i has children at 2i + 1 and 2i + 2 and
    /// its parent at (i - 1) / 2, and no node's Distance is smaller than its parent's.
    /// </summary>
    public class SimplePriorityQueue
    {
        private List<MazeBot.PathNode> data;

        public SimplePriorityQueue()
        {
            data = new List<MazeBot.PathNode>();
        }

        public void Enqueue(MazeBot.PathNode item)
        {
            data.Add(item);
            // Sift-up: the new node swaps with its parent while strictly smaller, e.g. index 5
            // compares with index 2, then with 0; an equal Distance stops the climb.
            int childIndex = data.Count - 1;

            while (childIndex > 0)
            {
                int parentIndex = (childIndex - 1) / 2;
                if (data[childIndex].Distance >= data[parentIndex].Distance)
                    break;

                // Swap
                var temp = data[childIndex];
                data[childIndex] = data[parentIndex];
                data[parentIndex] = temp;

                childIndex = parentIndex;
            }
        }

        public MazeBot.PathNode Dequeue()
        {
            // Needs a non-empty queue because data[0] is read, and FindPathToEnd checks Count
            // first; the last node moves to the root and sinks, swapping with its smaller child
            // until neither child is smaller.
            int lastIndex = data.Count - 1;
            var front = data[0];
            data[0] = data[lastIndex];
            data.RemoveAt(lastIndex);

            // With at most one element left after removal there is no order to restore.
            if (lastIndex > 0)
            {
                int parentIndex = 0;
                while (true)
                {
                    int leftChildIndex = parentIndex * 2 + 1;
                    if (leftChildIndex >= data.Count)
                        break;

                    int rightChildIndex = leftChildIndex + 1;
                    // leftChildIndex is reused to hold whichever child is smaller.
                    if (rightChildIndex < data.Count && data[rightChildIndex].Distance < data[leftChildIndex].Distance)
                        leftChildIndex = rightChildIndex;

                    if (data[parentIndex].Distance <= data[leftChildIndex].Distance)
                        break;

                    // Swap
                    var temp = data[parentIndex];
                    data[parentIndex] = data[leftChildIndex];
                    data[leftChildIndex] = temp;

                    parentIndex = leftChildIndex;
                }
            }

            return front;
        }

        public void UpdatePriority(MazeBot.PathNode node)
        {
            // Found by Position with a linear search; a node that was already dequeued is not
            // found, and nothing changes.
            int index = data.FindIndex(x => x.Position == node.Position);
            if (index != -1)
            {
                // Only sift-up follows, which restores the heap when Distance has decreased, the
                // only case FindPathToEnd uses.
                data[index] = node;
                
                // Rebubble the item
                int childIndex = index;
                while (childIndex > 0)
                {
                    int parentIndex = (childIndex - 1) / 2;
                    if (data[childIndex].Distance >= data[parentIndex].Distance)
                        break;

                    // Swap
                    var temp = data[childIndex];
                    data[childIndex] = data[parentIndex];
                    data[parentIndex] = temp;

                    childIndex = parentIndex;
                }
            }
        }

        public int Count => data.Count;
    }
}
