/*
 * Builds a grid maze in a Unity scene: Start sizes the orthographic camera, then GenerateMaze
 * fills a bool grid with walls, carves it, and instantiates one tile per cell under this object
 * before placing start and end markers, a player and a bot. The grid has a one-cell border, so
 * cell (x, y) maps to world position ((x-1)*cellSize, (y-1)*cellSize) and interior cell (1, 1)
 * sits at the origin. The walls and visited arrays are shared state that the carving steps edit in
 * a fixed order, and tiles are spawned only after every edit is done. Restarts and teardown go
 * through a GameManager found or created in Awake, after the player, bot and marker references are
 * destroyed and nulled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MazeGame.Core;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using UnityEngine.SceneManagement;

namespace MazeGame.Maze
{
    public class MazeGenerator : MonoBehaviour
    {
        [Header("Maze Settings")]
        // Make serializable and properties read-only to prevent runtime modifications
        [SerializeField] private int mazeWidth = 20;
        /// <summary>
        /// Both size fields count interior cells only; the arrays add one border cell on each side,
        /// so a width of 20 gives indices 0..21.
        /// </summary>
        [SerializeField] private int mazeHeight = 20;
        [SerializeField] private float cellSize = 1f;
        /// <summary>
        /// The carved maze counts as one path, so EnsureMultiplePaths opens minSolutionPaths - 1
        /// extra wall cells; the default 3 opens two, and 1 or less opens none.
        /// </summary>
        [SerializeField] private int minSolutionPaths = 3;
        
        public int MazeWidth => mazeWidth;
        public int MazeHeight => mazeHeight;
        public float CellSize => cellSize;
        
        [Header("Prefabs")]
        [SerializeField] private GameObject wallPrefab;
        [SerializeField] private GameObject pathPrefab;
        [SerializeField] private GameObject startPrefab;
        [SerializeField] private GameObject endPrefab;
        [SerializeField] private GameObject playerPrefab;
        [SerializeField] private GameObject botPrefab;

        [Header("Game Flow")]
        [SerializeField] private GameObject winPanel;
        [SerializeField] private Text winText;
        private GameManager gameManager;

        [Header("UI")]
        [SerializeField] private GameObject mazePanel;
        [SerializeField] private Text timerText;
        [SerializeField] private Button restartButton;
        [SerializeField] private Button exitButton;

        /// <summary>
        /// True marks a wall, indexed [x, y] over the bordered grid; every carving method writes it
        /// and CreateMazeElements reads it to pick each tile's prefab.
        /// </summary>
        private bool[,] walls;
        /// <summary>
        /// Only the depth-first carver reads and sets this, so it never returns to a lattice cell
        /// it has already reached.
        /// </summary>
        private bool[,] visited;
        /// <summary>
        /// Seconds since the current maze was generated, advanced in Update and shown by
        /// UpdateTimer.
        /// </summary>
        private float timer;
        private bool isGameStarted;
        private List<List<Vector2Int>> solutionPaths;
        private GameObject currentPlayer;
        private GameObject existingBot;
        /// <summary>
        /// Tracked so ClearExistingMaze and CreateStartEnd keep this bot instead of destroying it,
        /// and move it back to the start on a new layout.
        /// </summary>
        private GameObject currentBotInstance;
        private GameObject startIndicator;
        private GameObject endIndicator;

        private void Start()
        {
            SetupCamera();
            // Set up button listeners
            if (restartButton != null)
            {
                // Clearing runtime listeners first keeps RestartGame from being added to this
                // button twice.
                restartButton.onClick.RemoveAllListeners();
                restartButton.onClick.AddListener(RestartGame);
            }

            if (exitButton != null)
            {
                exitButton.onClick.AddListener(ExitGame);
            }
            
            GenerateMaze();
        }
        
        private void ExitGame()
        {
            Debug.Log("Returning to Game Modes...");
            // Loads by scene name, so a scene called GameModes must be in the build's scene list.
            SceneManager.LoadScene("GameModes");
        }

        private void Awake()
        {
            // Awake runs before Start, so the manager already exists and holds the win panel
            // before the maze or the restart button is set up; if the scene has none, a new
            // GameObject carrying a GameManager is created.
            gameManager = FindObjectOfType<GameManager>();
            if (gameManager == null)
            {
                GameObject managerObj = new GameObject("GameManager");
                gameManager = managerObj.AddComponent<GameManager>();
            }
            gameManager.SetWinPanel(winPanel, winText);
        }

        private void Update()
        {
            // The timer stops advancing once the player object is gone, for example after
            // RestartGame destroys it.
            if (isGameStarted && currentPlayer != null)
            {
                UpdateTimer();
            }
        }
        
        private void SetupCamera()
        {
            Camera mainCamera = Camera.main;
            if (mainCamera != null)
            {
                // Maze extent including the border walls
                float mazeWidthSize = (mazeWidth + 2) * cellSize;
                float mazeHeightSize = (mazeHeight + 2) * cellSize;
        
                float padding = 1.1f;
                // Orthographic size is half the visible height, so the larger of the padded
                // half-height and the padded half-width divided by aspect fits the whole maze; for
                // a 22x22 extent at 16:9 these are 12.1 and about 6.8, giving 12.1.
                float orthographicSize = Mathf.Max(
                    mazeHeightSize * 0.5f * padding,
                    mazeWidthSize * 0.5f * padding / mainCamera.aspect
                );
        
                mainCamera.orthographicSize = orthographicSize;
        
                // Perfect center
                Vector3 mazeCenter = new Vector3(
                    ((mazeWidth - 1) * cellSize * 0.5f),
                    ((MazeHeight - 1) * cellSize * 0.5f),
                    mainCamera.transform.position.z
                );
                // Interior cells run from world 0 to (mazeWidth-1)*cellSize, so the midpoint (9.5
                // for width 20) also centres the border one cell beyond each edge; z is left
                // unchanged.
                mainCamera.transform.position = mazeCenter;
            }
        }

        /// <summary>
        /// Order matters: the carving steps all edit the same walls array and CreateBoundaryWalls
        /// reasserts the border after them. CreateMazeElements spawns tiles from the finished
        /// array, and CreateStartEnd runs last so the player and bot are placed on the new layout.
        /// </summary>
        private void GenerateMaze()
        {
            ClearExistingMaze();  // First clear any existing maze
            InitializeMaze();     // Then initialize new maze arrays
            // Carves the odd-coordinate lattice from (1, 1); with even sizes such as 20 the end
            // cell (20, 20) lies off that lattice and is opened only by EnsureEndPointAccess.
            GenerateInitialPath();
            EnsureMultiplePaths();
            CreateBoundaryWalls();
            EnsureEndPointAccess();
            CreateMazeElements();
            CreateStartEnd();
    
            // mazePanel is used without a null check, so it must be assigned in the Inspector.
            mazePanel.SetActive(true);
            isGameStarted = true;
            timer = 0f;
        }
        
        /// <summary>
        /// Keeps the player, bot and both indicators so CreateStartEnd can reuse them, and destroys
        /// every other child, which includes the previous layout's tiles. Controllers are disabled
        /// here and enabled again in CreateStartEnd.
        /// </summary>
        private void ClearExistingMaze()
        {
            // Properly disable components before destroying
            if (currentPlayer != null)
            {
                PandaController controller = currentPlayer.GetComponent<PandaController>();
                if (controller != null) controller.enabled = false;
            }

            if (currentBotInstance != null)
            {
                MazeBot bot = currentBotInstance.GetComponent<MazeBot>();
                if (bot != null) bot.enabled = false;
            }

            // Store references before destroying
            List<GameObject> tilesToDestroy = new List<GameObject>();
            foreach (Transform child in transform)
            {
                if (child.gameObject != currentPlayer && 
                    child.gameObject != currentBotInstance &&
                    child.gameObject != startIndicator &&
                    child.gameObject != endIndicator)
                {
                    tilesToDestroy.Add(child.gameObject);
                }
            }

            // Destroy collected objects
            foreach (GameObject tile in tilesToDestroy)
            {
                if (tile != null)
                {
                    // Destroy takes effect at the end of the frame, so the old tiles still exist
                    // while GenerateMaze spawns the new ones in the same call.
                    Destroy(tile);
                }
            }
        }

        private void InitializeMaze()
        {
            // Account for border walls
            walls = new bool[mazeWidth + 2, mazeHeight + 2];
            // Fresh arrays are allocated on each generation, 22x22 for a 20x20 maze, so a new
            // layout never inherits carving from the previous one.
            visited = new bool[mazeWidth + 2, mazeHeight + 2];
            solutionPaths = new List<List<Vector2Int>>();

            // Start with all cells as walls
            for (int x = 0; x < mazeWidth + 2; x++)
            {
                for (int y = 0; y < mazeHeight + 2; y++)
                {
                    walls[x, y] = true;
                    visited[x, y] = false;
                }
            }
        }
        
        /// <summary>
        /// Sets rows 0 and mazeHeight+1 and columns 0 and mazeWidth+1 to wall; no carving step
        /// writes outside 1..mazeWidth by 1..mazeHeight, so the outer ring stays closed.
        /// </summary>
        private void CreateBoundaryWalls()
        {
            // Create guaranteed boundary walls
            for (int x = 0; x < mazeWidth + 2; x++)
            {
                walls[x, 0] = true;                  // Bottom wall
                walls[x, mazeHeight + 1] = true;     // Top wall
            }

            for (int y = 0; y < mazeHeight + 2; y++)
            {
                walls[0, y] = true;                  // Left wall
                walls[mazeWidth + 1, y] = true;      // Right wall
            }
        }
        
        /// <summary>
        /// Opens the end cell (mazeWidth, mazeHeight) and the three cells to its left, below and
        /// diagonal to it. For a 20x20 maze the block 19..20 by 19..20 includes (19, 19), a lattice
        /// cell the carver opened. It then tries probes toward the interior and falls back to
        /// ForceCreatePathToEnd if none succeeds within 100 rounds.
        /// </summary>
        private void EnsureEndPointAccess()
        {
            Vector2Int endPoint = new Vector2Int(mazeWidth, mazeHeight);
    
            // Clear the end point area
            walls[endPoint.x, endPoint.y] = false;       // End tile
            walls[endPoint.x - 1, endPoint.y] = false;   // Left
            walls[endPoint.x, endPoint.y - 1] = false;   // Below
            walls[endPoint.x - 1, endPoint.y - 1] = false; // Diagonal

            // Connect the end point to the existing maze
            bool pathCreated = false;
            for (int attempt = 0; !pathCreated && attempt < 100; attempt++)
            {
                // Try horizontal approach
                if (TryCreatePathToEnd(endPoint, new Vector2Int(-1, 0)) ||
                    // Or vertical approach
                    TryCreatePathToEnd(endPoint, new Vector2Int(0, -1)) ||
                    // Or diagonal approach
                    TryCreatePathToEnd(endPoint, new Vector2Int(-1, -1)))
                {
                    pathCreated = true;
                }
            }

            if (!pathCreated)
            {
                // Force create a simple path if all else fails
                ForceCreatePathToEnd(endPoint);
            }
        }
        
        /// <summary>
        /// Steps up to five cells from endPoint along direction and stops at the first open cell
        /// strictly inside 1..mazeWidth-1 by 1..mazeHeight-1, then clears every cell from that hit
        /// back toward endPoint. For example, if direction (-1, -1) from (20, 20) first meets an
        /// open cell at (17, 17), it clears (17, 17), (18, 18) and (19, 19) and stops at (20, 20).
        /// It returns false if five steps find no open cell.
        /// </summary>
        private bool TryCreatePathToEnd(Vector2Int endPoint, Vector2Int direction)
        {
            Vector2Int current = endPoint;
            int pathLength = 5;

            for (int i = 0; i < pathLength; i++)
            {
                current += direction;
        
                // Check if we found an existing path point
                if (current.x > 0 && current.x < mazeWidth &&
                    current.y > 0 && current.y < mazeHeight &&
                    !walls[current.x, current.y])
                {
                    // Create connecting path
                    Vector2Int backtrack = current;
                    // The loop ends because the hit was reached by adding direction to endPoint a
                    // whole number of times, so subtracting it lands on endPoint exactly.
                    while (backtrack != endPoint)
                    {
                        walls[backtrack.x, backtrack.y] = false;
                        backtrack -= direction;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks from endPoint toward (1, 1), decrementing x and y together while each is above 1
        /// and clearing the cell before and after every step. From (20, 15) it clears the diagonal
        /// down to (6, 1) and then the row (5, 1) to (1, 1).
        /// </summary>
        private void ForceCreatePathToEnd(Vector2Int endPoint)
        {
            // Carve a path from the end point back towards the start corner
            Vector2Int current = endPoint;

            while (current.x > 1 || current.y > 1)
            {
                walls[current.x, current.y] = false;

                if (current.x > 1)
                {
                    current.x--;
                }

                if (current.y > 1)
                {
                    current.y--;
                }

                walls[current.x, current.y] = false;
            }
        }

        /// <summary>
        /// Iterative backtracking carve: the stack top is the current cell, a random unvisited
        /// neighbour two cells away is opened and pushed along with the cell between them, and a
        /// cell with no neighbours left is popped. Every odd-coordinate interior cell ends up open
        /// and joined to (1, 1) through a single tree of corridors.
        /// </summary>
        private void GenerateInitialPath()
{
    Stack<Vector2Int> cellStack = new Stack<Vector2Int>();
    Vector2Int current = new Vector2Int(1, 1);
    
    cellStack.Push(current);
    visited[current.x, current.y] = true;
    walls[current.x, current.y] = false;

    while (cellStack.Count > 0)
    {
        Vector2Int pos = cellStack.Peek();
        List<Vector2Int> neighbors = GetUnvisitedNeighbors(pos);

        if (neighbors.Count > 0)
        {
            // Choose a random unvisited neighbor
            Vector2Int next = neighbors[Random.Range(0, neighbors.Count)];
            // The integer midpoint of two cells two apart is the wall cell between them; (1, 1)
            // and (3, 1) give (2, 1).
            Vector2Int wall = new Vector2Int((pos.x + next.x) / 2, (pos.y + next.y) / 2);
            
            // Create paths
            walls[next.x, next.y] = false;  // Create path in neighbor
            walls[wall.x, wall.y] = false;  // Create path in wall between
            visited[next.x, next.y] = true; // Mark neighbor as visited
            
            cellStack.Push(next);
        }
        else
        {
            cellStack.Pop();    // Backtrack when no unvisited neighbors
        }
    }
}

/// <summary>
/// Offsets of 2 keep every candidate on the same odd lattice as (1, 1). The bounds include
/// mazeWidth and mazeHeight, so with width 20 the largest reachable x is 19 and border column 21 is
/// never a candidate.
/// </summary>
private List<Vector2Int> GetUnvisitedNeighbors(Vector2Int pos)
{
    List<Vector2Int> neighbors = new List<Vector2Int>();
    
    // Check all four directions with step size of 2 (to create proper maze)
    int[] dx = { 0, 2, 0, -2 };
    int[] dy = { 2, 0, -2, 0 };
    
    for (int i = 0; i < 4; i++)
    {
        int newX = pos.x + dx[i];
        int newY = pos.y + dy[i];
        
        // Check if the new position is valid and unvisited
        if (newX >= 1 && newX <= mazeWidth &&
            newY >= 1 && newY <= mazeHeight &&
            !visited[newX, newY])
        {
            neighbors.Add(new Vector2Int(newX, newY));
        }
    }
    
    return neighbors;
}

        /// <summary>
        /// Opens random wall cells with x in 2..mazeWidth-1 and y in 2..mazeHeight-1, since
        /// Random.Range excludes its int maximum. A coin flip also opens either both horizontal or
        /// both vertical neighbours, which can join corridors into loops. Only picks that land on a
        /// wall count, so the loop repeats until minSolutionPaths - 1 walls have been opened.
        /// </summary>
        private void EnsureMultiplePaths()
        {
            int pathsCreated = 1;
            while (pathsCreated < minSolutionPaths)
            {
                // Find random points to create alternative paths
                int x = Random.Range(2, mazeWidth);
                int y = Random.Range(2, mazeHeight);

                if (walls[x, y])
                {
                    walls[x, y] = false;
                    // Create connected path
                    if (Random.value > 0.5f)
                    {
                        walls[x - 1, y] = false;
                        walls[x + 1, y] = false;
                    }
                    else
                    {
                        walls[x, y - 1] = false;
                        walls[x, y + 1] = false;
                    }
                    pathsCreated++;
                }
            }
        }

        /// <summary>
        /// Spawns one tile per grid cell including the border, 484 for a 20x20 maze, each parented
        /// to this object so ClearExistingMaze finds it later. Wall tiles get the Wall tag and
        /// layer, a solid 1x1 BoxCollider2D and a static Rigidbody2D; path tiles are left as
        /// instantiated.
        /// </summary>
        private void CreateMazeElements()
        {
            // NameToLayer returns -1 for an undefined layer, and then no tile is spawned at all,
            // though GenerateMaze still goes on to CreateStartEnd.
            if (LayerMask.NameToLayer("Wall") == -1 || LayerMask.NameToLayer("Player") == -1)
            {
                Debug.LogError("Required layers not found! Please create 'Wall' and 'Player' layers.");
                return;
            }

            for (int x = 0; x < mazeWidth + 2; x++)
            {
                for (int y = 0; y < mazeHeight + 2; y++)
                {
                    // The -1 shift puts interior cell (1, 1) at the world origin, where
                    // CreateStartEnd places the start.
                    Vector3 position = new Vector3((x - 1) * cellSize, (y - 1) * cellSize, 0);
                    GameObject tile = Instantiate(
                        walls[x, y] ? wallPrefab : pathPrefab,
                        position,
                        Quaternion.identity
                    );

                    tile.transform.parent = transform;
            
                    if (walls[x, y])
                    {
                        tile.tag = "Wall";
                        tile.layer = LayerMask.NameToLayer("Wall");
                
                        // Box Collider setup
                        BoxCollider2D collider = tile.GetComponent<BoxCollider2D>();
                        if (collider == null)
                            collider = tile.AddComponent<BoxCollider2D>();
                        collider.size = new Vector2(1f, 1f);
                        collider.isTrigger = false;

                        // Static Rigidbody - blocks movement but doesn't move
                        Rigidbody2D rb = tile.GetComponent<Rigidbody2D>();
                        if (rb == null)
                            rb = tile.AddComponent<Rigidbody2D>();
                        rb.bodyType = RigidbodyType2D.Static;  // This prevents physical movement
                        rb.simulated = true;     // Ensure physics collisions
                    }
                }
            }
        }

        /// <summary>
        /// Start is the world origin (cell 1, 1) and end is ((mazeWidth-1)*cellSize,
        /// (mazeHeight-1)*cellSize), which is cell (mazeWidth, mazeHeight) opened by
        /// EnsureEndPointAccess. Existing indicators, player and bot are moved and re-enabled
        /// instead of being spawned again.
        /// </summary>
        private void CreateStartEnd()
{
    Vector3 startPos = new Vector3(0f, 0f, 0f);
    Vector3 endPos = new Vector3((mazeWidth - 1) * cellSize, (mazeHeight - 1) * cellSize, 0f);

    // Other Player- or Bot-tagged objects are destroyed unless they are the tracked instance or
    // their name contains "Original". The names set below both contain it, so an earlier instance
    // survives even if its reference is lost.
    GameObject[] existingPlayers = GameObject.FindGameObjectsWithTag("Player");
    GameObject[] existingBots = GameObject.FindGameObjectsWithTag("Bot");
    
    // Clean up old instances (excluding prefabs)
    if (existingPlayers != null)
    {
        foreach (GameObject player in existingPlayers)
        {
            if (player != null && player != currentPlayer && !player.name.Contains("Original"))
            {
                Destroy(player);
            }
        }
    }
    if (existingBots != null)
    {
        foreach (GameObject bot in existingBots)
        {
            if (bot != null && bot != currentBotInstance && !bot.name.Contains("Original"))
            {
                Destroy(bot);
            }
        }
    }
    
    // Start indicator
    if (startIndicator == null)
    {
        startIndicator = Instantiate(startPrefab, startPos, Quaternion.identity);
        startIndicator.transform.parent = transform;
        startIndicator.name = "StartIndicator";
    }
    else
    {
        startIndicator.transform.position = startPos;
    }

    // End indicator
    if (endIndicator == null)
    {
        endIndicator = Instantiate(endPrefab, endPos, Quaternion.identity);
        endIndicator.transform.parent = transform;
        endIndicator.name = "EndIndicator";
        // The trigger collider reports overlaps with the end marker without blocking movement.
        endIndicator.tag = "End";
        
        BoxCollider2D collider = endIndicator.GetComponent<BoxCollider2D>();
        if (collider == null)
            collider = endIndicator.AddComponent<BoxCollider2D>();
        collider.isTrigger = true;
        collider.size = new Vector2(0.8f, 0.8f);
    }
    else
    {
        endIndicator.transform.position = endPos;
    }

    // Player handling
    if (currentPlayer == null && playerPrefab != null)
    {
        // Spawned only when no player is tracked; on later layouts the else branch moves the
        // existing one back to the start and re-enables its controller.
        currentPlayer = Instantiate(playerPrefab, startPos, Quaternion.identity);
        currentPlayer.transform.parent = transform;
        currentPlayer.layer = LayerMask.NameToLayer("Player");
        currentPlayer.tag = "Player";
        currentPlayer.name = "Player_Original";

        if (currentPlayer.GetComponent<Rigidbody2D>() == null)
        {
            Rigidbody2D rb = currentPlayer.AddComponent<Rigidbody2D>();
            // With default gravity the body would fall along -y through the maze. Frozen rotation
            // stops wall contacts from spinning it, and continuous detection keeps fast movement
            // from passing through the wall colliders.
            rb.gravityScale = 0;
            rb.constraints = RigidbodyConstraints2D.FreezeRotation;
            rb.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
        }
        
        if (currentPlayer.GetComponent<BoxCollider2D>() == null)
        {
            BoxCollider2D collider = currentPlayer.AddComponent<BoxCollider2D>();
            // 0.8 is smaller than one cell at the default cellSize of 1, which leaves clearance in
            // one-cell corridors.
            collider.size = new Vector2(0.8f, 0.8f);
        }

        PandaController controller = currentPlayer.GetComponent<PandaController>();
        if (controller != null)
            controller.enabled = true;
        else
            Debug.LogError("PandaController component not found on player prefab!");
    }
    else if (currentPlayer != null)
    {
        currentPlayer.transform.position = startPos;
        PandaController controller = currentPlayer.GetComponent<PandaController>();
        if (controller != null)
            controller.enabled = true;
    }

    // Bot spawning
    if (currentBotInstance == null && botPrefab != null)
    {
        // The bot is offset 0.3 on both axes so it does not spawn exactly on the player, and it
        // shares the Player layer.
        Vector3 botSpawnPosition = startPos + new Vector3(0.3f, 0.3f, 0);
        currentBotInstance = Instantiate(botPrefab, botSpawnPosition, Quaternion.identity);
        currentBotInstance.transform.parent = transform;
        currentBotInstance.layer = LayerMask.NameToLayer("Player");
        currentBotInstance.tag = "Bot";
        currentBotInstance.name = "Bot_Original";

        MazeBot botComponent = currentBotInstance.GetComponent<MazeBot>();
        if (botComponent != null)
        {
            botComponent.enabled = true;
        }
    }
    else if (currentBotInstance != null)
    {
        currentBotInstance.transform.position = startPos + new Vector3(0.3f, 0.3f, 0);
        MazeBot botComponent = currentBotInstance.GetComponent<MazeBot>();
        if (botComponent != null)
        {
            botComponent.enabled = true;
        }
    }
}

        /// <summary>
        /// F2 rounds to two decimals, so 3.14159 seconds shows as "Time: 3.14". timerText is used
        /// without a check and must be assigned.
        /// </summary>
        private void UpdateTimer()
        {
            timer += Time.deltaTime;
            timerText.text = $"Time: {timer:F2}";
        }

        /// <summary>
        /// Does nothing while the GameManager reports a transition. Otherwise it disables the
        /// controllers, destroys and nulls the player, bot and markers, and stops the timer. It
        /// then hands the restart to GameManager, or reloads the active scene if no manager is set,
        /// and never calls GenerateMaze itself.
        /// </summary>
        private void RestartGame()
        {
            if (gameManager != null && gameManager.IsTransitioning()) 
                return;  // Don't restart while transitioning
            
            // Stop all game components first
            if (currentPlayer != null)
            {
                PandaController controller = currentPlayer.GetComponent<PandaController>();
                if (controller != null)
                {
                    controller.enabled = false;
                }
            }

            if (currentBotInstance != null)
            {
                MazeBot botComponent = currentBotInstance.GetComponent<MazeBot>();
                if (botComponent != null)
                {
                    botComponent.enabled = false;
                }
            }
            
            // Then destroy objects safely
            SafeDestroy(ref currentPlayer);
            SafeDestroy(ref currentBotInstance);
            SafeDestroy(ref startIndicator);
            SafeDestroy(ref endIndicator);

            // Reset state
            isGameStarted = false;
            timer = 0f;

            // Use GameManager to restart
            if (gameManager != null)
            {
                gameManager.RestartGame();
            }
            else
            {
                Debug.LogWarning("GameManager is null during restart!");
                UnityEngine.SceneManagement.SceneManager.LoadScene(
                    UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            }
        }
        
        /// <summary>
        /// Takes the field by ref and nulls it at once, because Destroy only takes effect at the
        /// end of the frame; null checks later in the same frame already see the object as gone.
        /// </summary>
        private void SafeDestroy(ref GameObject obj)
        {
            if (obj != null)
            {
                Destroy(obj);
                obj = null;
            }
        }
        
        /// <summary>
        /// Removes the RestartGame listener and destroys the tracked player, bot and markers;
        /// SafeDestroy skips any that RestartGame already nulled.
        /// </summary>
        private void OnDestroy()
        {
            if (restartButton != null)
            {
                restartButton.onClick.RemoveListener(RestartGame);
            }

            // Clean up any remaining references
            SafeDestroy(ref startIndicator);
            SafeDestroy(ref endIndicator);
            SafeDestroy(ref currentPlayer);
            SafeDestroy(ref currentBotInstance);
        }
        
        /// <summary>
        /// Stops player and bot control while this object is disabled; within this class only
        /// CreateStartEnd enables them again.
        /// </summary>
        private void OnDisable()
        {
            // Disable components before destruction
            if (currentPlayer != null)
            {
                PandaController controller = currentPlayer.GetComponent<PandaController>();
                if (controller != null) controller.enabled = false;
            }

            if (currentBotInstance != null)
            {
                MazeBot bot = currentBotInstance.GetComponent<MazeBot>();
                if (bot != null) bot.enabled = false;
            }
        }
    }
}
