/*
 * Tracks a hit-point count as one scene-wide instance, mirrors it onto a row of heart images, and
 * shows a game-over screen when it reaches zero. Awake registers the instance and fills health,
 * and Start hides the game-over UI. TakeDamage, reached from other objects through Instance,
 * lowers health and redraws the hearts, which Update also redraws every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthManager : MonoBehaviour
{
    [SerializeField] private int maxHealth = 3;
    public GameObject gameOverUI;
    private int currentHealth;
    public Image[] hearts;
    public Sprite fullHeart;
    public Sprite emptyHeart;


    /// <summary>
    /// Set by the first instance to wake; any later copy destroys its own GameObject.
    /// </summary>
    public static HealthManager Instance { get; private set; }

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            Debug.Log("HealthManager initialized");
        }
        else
        {
            Destroy(gameObject);
        }

        currentHealth = maxHealth;
        Debug.Log($"Initial health set to: {currentHealth}");
        Debug.Log($"Hearts array length: {hearts?.Length ?? 0}");
        Debug.Log($"Full heart sprite assigned: {fullHeart != null}");
        Debug.Log($"Empty heart sprite assigned: {emptyHeart != null}");
    }

    private void Start()
    {
        if (gameOverUI != null)
        {
            gameOverUI.SetActive(false);
        }
    }

    private void Update()
    {
        UpdateHeartDisplay();
    }

    public void TakeDamage(int damage)
    {
        // Clamped at zero, so damage larger than the remaining health still leaves 0; for example
        // 1 health and 3 damage gives 0, not -2.
        currentHealth = Mathf.Max(0, currentHealth - damage);
        UpdateHeartDisplay();

        if (currentHealth <= 0)
        {
            GameOver();
        }
    }

    /// <summary>
    /// Redraws in two passes so a heart lost since the last call turns empty; with 5 hearts and 2
    /// health, hearts 0 and 1 show full and 2 to 4 show empty.
    /// </summary>
    void UpdateHeartDisplay()
    {
        // First set all hearts to empty
        for (int i = 0; i < hearts.Length; i++)
        {
            hearts[i].sprite = emptyHeart;
        }

        // Then set the appropriate number of hearts to full based on current health
        for (int i = 0; i < currentHealth && i < hearts.Length; i++)
        {
            hearts[i].sprite = fullHeart;
        }
    }

    void GameOver()
    {
        Debug.Log("Game Over!");
        
        if (gameOverUI == null)
        {
            Debug.LogError("gameOverUI reference is not set in HealthManager!");
            return;
        }
        
        // The game-over screen must carry a GameOverManager; without it the object's components
        // are logged and no screen is shown.
        GameOverManager gameOverManager = gameOverUI.GetComponent<GameOverManager>();
        if (gameOverManager == null)
        {
            Debug.LogError("GameOverManager component is missing on " + gameOverUI.name + "! Please add the GameOverManager component to your UI GameObject.");
            
            // Debug: List all components on the UI object
            Component[] components = gameOverUI.GetComponents<Component>();
            Debug.Log("Components found on " + gameOverUI.name + ":");
            foreach (Component comp in components)
            {
                Debug.Log("- " + comp.GetType().Name);
            }
            return;
        }
        gameOverManager.ShowGameOver();
    }

    public int GetCurrentHealth()
    {
        return currentHealth;
    }
}
