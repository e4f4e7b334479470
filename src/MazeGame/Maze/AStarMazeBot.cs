/*
 * Finds a route through the maze grid with A* and walks the bot along it by moving its transform
 * directly. Grid cells run from (1, 1) to (MazeWidth, MazeHeight) of the MazeGenerator on this
 * object or a parent. A cell is blocked when a physics overlap on the "Wall" layer hits something
 * at its world position, ((x - 1) * CellSize, (y - 1) * CellSize). Start resolves the generator,
 * and InitializeBot searches from (1, 1) to the far corner. Update then steps toward each path
 * cell in turn and calls GameManager.OnMazeCompleted(false) after the last one.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MazeGame.Maze
{
    public class AStarMazeBot : MonoBehaviour
    {
        [Header("Bot Settings")]
        [SerializeField] private float moveSpeed = 5f;
        /// <summary>
        /// Distance in world units at which the current path cell counts as reached and the next
        /// one becomes the target.
        /// </summary>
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

        // Node class for A* algorithm
        private class PathNode
        {
            public Vector2Int Position { get; set; }
            public float GCost { get; set; }  // Cost from start
            public float HCost { get; set; }  // Heuristic cost to goal
            public float FCost => GCost + HCost;      // Total cost
            public PathNode Parent { get; set; }

            /// <summary>
            /// GCost defaults to float.MaxValue, meaning not yet reached; FindPathToEnd creates
            /// neighbours this way and then overwrites GCost, HCost and Parent.
            /// </summary>
            public PathNode(Vector2Int pos, float gCost = float.MaxValue, float hCost = 0, PathNode parent = null)
            {
                Position = pos;
                GCost = gCost;
                HCost = hCost;
                Parent = parent;
            }
        }

        private void Awake()
        {
            SetupComponents();
        }

        private void SetupComponents()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            if (spriteRenderer == null)
            {
                spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
            }
            // spriteRenderer.transform is this object's own transform, so the whole bot is scaled,
            // collider included; with botSize 0.8 the 0.4 collider radius covers 0.32 world units.
            spriteRenderer.transform.localScale = new Vector3(botSize, botSize, 1);
            spriteRenderer.sortingOrder = 2;

            circleCollider = GetComponent<CircleCollider2D>();
            if (circleCollider == null)
            {
                circleCollider = gameObject.AddComponent<CircleCollider2D>();
            }
            circleCollider.radius = 0.4f;
            circleCollider.isTrigger = true; // Make it a trigger for easier detection

            rb = GetComponent<Rigidbody2D>();
            if (rb == null)
            {
                rb = gameObject.AddComponent<Rigidbody2D>();
            }
            rb.gravityScale = 0;
            rb.constraints = RigidbodyConstraints2D.FreezeRotation;
            rb.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
            rb.interpolation = RigidbodyInterpolation2D.Interpolate;
            rb.isKinematic = true; // Control movement manually for more precise pathfinding
        }

        private void Start()
        {
            // GetComponentInParent also checks this GameObject itself; without a generator the
            // component disables itself, so Update never runs.
            mazeGenerator = GetComponentInParent<MazeGenerator>();
            if (mazeGenerator == null)
            {
                Debug.LogError("MazeGenerator not found!");
                enabled = false;
                return;
            }

            InitializeBot();
        }

        private void InitializeBot()
        {
            // Start at the entrance (1,1)
            currentNode = new Vector2Int(1, 1);
            pathToEnd = new List<Vector2Int>();
            
            CalculatePathToEnd();
        }

        private void CalculatePathToEnd()
        {
            // Calculate the path using A*
            pathToEnd = FindPathToEnd();
            currentPathIndex = 0;
            // A null or empty result leaves isMoving false, which makes Update return at once.
            isMoving = pathToEnd != null && pathToEnd.Count > 0;

            if (isMoving)
            {
                SetNextTarget();
            }
            else
            {
                Debug.LogWarning("No valid path found!");
            }
        }

        private float CalculateHeuristic(Vector2Int from, Vector2Int to)
        {
            // Manhattan distance heuristic
            return Mathf.Abs(from.x - to.x) + Mathf.Abs(from.y - to.y);
        }

        private List<Vector2Int> FindPathToEnd()
        {
            if (mazeGenerator == null) return null;

            Vector2Int start = new Vector2Int(1, 1);
            // The goal is the cell with the largest coordinates on both axes.
            Vector2Int end = new Vector2Int(mazeGenerator.MazeWidth, mazeGenerator.MazeHeight);

            // A* data structures
            List<PathNode> openSet = new List<PathNode>();
            // closedSet holds cells already expanded; allNodes maps each discovered cell to its
            // single PathNode, so an update reaches the same instance that sits in openSet.
            HashSet<Vector2Int> closedSet = new HashSet<Vector2Int>();
            Dictionary<Vector2Int, PathNode> allNodes = new Dictionary<Vector2Int, PathNode>();

            // Start node
            PathNode startNode = new PathNode(start, 0, CalculateHeuristic(start, end));
            openSet.Add(startNode);
            allNodes[start] = startNode;

            // Each pass expands the open cell with the lowest F cost. The goal test runs when a
            // cell is picked, not when it is discovered, so the path returned is a shortest one;
            // an exhausted open set means the goal is unreachable and null is returned.
            while (openSet.Count > 0)
            {
                // Get node with lowest F cost
                PathNode current = GetLowestFCostNode(openSet);

                // Is this the end?
                if (current.Position == end)
                {
                    return ReconstructPath(current);
                }

                // Removal from the list is a linear search; each expanded cell moves into
                // closedSet and is not reopened.
                openSet.Remove(current);
                closedSet.Add(current.Position);

                // Check all walkable neighbors
                foreach (Vector2Int neighbor in GetNeighbors(current.Position))
                {
                    // With a consistent heuristic such as Manhattan distance on a unit grid, the
                    // cost of an expanded cell cannot improve, so skipping it loses nothing.
                    if (closedSet.Contains(neighbor)) continue;

                    float tentativeGCost = current.GCost + 1; // Cost between adjacent positions is always 1

                    // Get or create neighbor node
                    PathNode neighborNode;
                    if (!allNodes.TryGetValue(neighbor, out neighborNode))
                    {
                        neighborNode = new PathNode(neighbor);
                        allNodes[neighbor] = neighborNode;
                    }

                    // A newly seen cell is added and falls through to receive its costs; a cell
                    // already open is updated only when this route is strictly cheaper, so ties
                    // keep the first parent.
                    if (!openSet.Contains(neighborNode))
                    {
                        openSet.Add(neighborNode);
                    }
                    else if (tentativeGCost >= neighborNode.GCost)
                    {
                        continue;
                    }

                    // This path is better, update node
                    neighborNode.Parent = current;
                    neighborNode.GCost = tentativeGCost;
                    // HCost depends only on the cell, so recomputing it on an update gives the
                    // same value.
                    neighborNode.HCost = CalculateHeuristic(neighbor, end);
                }
            }

            return null; // No path found
        }

        private PathNode GetLowestFCostNode(List<PathNode> nodes)
        {
            // Linear scan that relies on the list being non-empty, which the while condition
            // guarantees; ties in F go to the lower H, the cell estimated closer to the goal, and
            // remaining ties keep the earlier list entry.
            PathNode lowest = nodes[0];
            for (int i = 1; i < nodes.Count; i++)
            {
                if (nodes[i].FCost < lowest.FCost || 
                    (nodes[i].FCost == lowest.FCost && nodes[i].HCost < lowest.HCost))
                {
                    lowest = nodes[i];
                }
            }
            return lowest;
        }

        private List<Vector2Int> GetNeighbors(Vector2Int position)
        {
            List<Vector2Int> walkableNeighbors = new List<Vector2Int>();

            // Check all four directions
            Vector2Int[] directions = new Vector2Int[]
            {
                Vector2Int.up,
                Vector2Int.right,
                Vector2Int.down,
                Vector2Int.left
            };

            // Neighbours are tested up, right, down, left; this order decides which of several
            // equal-cost cells enters the open list first.
            foreach (Vector2Int dir in directions)
            {
                Vector2Int neighborPos = position + dir;
                // IsWall repeats the bounds check, so out-of-range cells are rejected either way.
                if (IsValidPosition(neighborPos) && !IsWall(neighborPos))
                {
                    walkableNeighbors.Add(neighborPos);
                }
            }

            return walkableNeighbors;
        }

        private List<Vector2Int> ReconstructPath(PathNode endNode)
        {
            List<Vector2Int> path = new List<Vector2Int>();
            PathNode current = endNode;

            // Follows Parent links from the goal back to the start, whose Parent is null, then
            // reverses the list, so it begins with (1, 1).
            while (current != null)
            {
                path.Add(current.Position);
                current = current.Parent;
            }

            path.Reverse();
            return path;
        }

        private bool IsValidPosition(Vector2Int pos)
        {
            // Bounds are inclusive and 1-based on both axes.
            return pos.x >= 1 && pos.x <= mazeGenerator.MazeWidth &&
                   pos.y >= 1 && pos.y <= mazeGenerator.MazeHeight;
        }

        private bool IsWall(Vector2Int pos)
        {
            // Out-of-range cells count as walls; otherwise a 0.5 by 0.5 unrotated box is tested at
            // the cell's world position on the Wall layer only, e.g. with CellSize 2 cell (3, 2)
            // is probed at (4, 2), so the result depends on the colliders in the scene at search
            // time.
            if (!IsValidPosition(pos)) return true;
            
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
            // Does nothing while no path is being followed or after the last cell.
            if (!isMoving || pathToEnd == null || currentPathIndex >= pathToEnd.Count) return;

            // Move towards target position
            Vector2 currentPosition = transform.position;
            float step = moveSpeed * Time.deltaTime;
            // MoveTowards never overshoots, so a step longer than the remaining distance lands
            // exactly on the target.
            transform.position = Vector2.MoveTowards(currentPosition, targetPosition, step);

            // Check if reached current target
            float distanceToTarget = Vector2.Distance(transform.position, targetPosition);
            // Reaching the last index ends movement and fires OnReachedEnd once, since isMoving
            // then stays false. The check after this block compares the pre-move position with
            // targetPosition, which SetNextTarget may already have advanced; when they are within
            // 0.01, CalculatePathToEnd searches again from (1, 1) and resets currentPathIndex to
            // 0.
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

            // Check if we need to recalculate the path
            if (Vector2.Distance(currentPosition, targetPosition) < 0.01f)
            {
                // Recalculate path in case walls have changed
                CalculatePathToEnd();
            }
        }

        private void SetNextTarget()
        {
            // The bounds guard lets callers pass any index; the target is the cell's world
            // position under the same mapping IsWall uses.
            if (currentPathIndex < pathToEnd.Count)
            {
                Vector2Int nextNode = pathToEnd[currentPathIndex];
                targetPosition = new Vector2(
                    (nextNode.x - 1) * mazeGenerator.CellSize,
                    (nextNode.y - 1) * mazeGenerator.CellSize
                );
            }
        }

        private void OnReachedEnd()
        {
            Debug.Log("Bot reached the end!");
            
            // Notify GameManager
            GameManager gameManager = FindObjectOfType<GameManager>();
            if (gameManager != null)
            {
                // Passes false, where PandaController passes true.
                gameManager.OnMazeCompleted(false);
            }
        }

        public void ResetBot()
        {
            // Recomputes the path and restarts at index 0 but leaves the transform where it is.
            InitializeBot();
        }
    }
}
