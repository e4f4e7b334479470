/*
 * Runs the game-over screen. The screen starts hidden; ShowGameOver fades the music out and the
 * screen in, then freezes the game by setting the time scale to zero. The restart and main-menu
 * buttons both undo that freeze and clear saved preferences, keeping the player name, before
 * loading a scene. Restart also starts stage 1 music and sets an IsRestart preference, which the
 * notice board and the music controller read in the next scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameOverManager : MonoBehaviour
{
    [Header("UI References")]
    [SerializeField] private Button restartButton;
    [SerializeField] private Button mainMenuButton;
    [SerializeField] private CanvasGroup gameOverCanvasGroup;

    [Header("Settings")]
    [SerializeField] private string mainMenuSceneName = "MainMenu";
    [SerializeField] private string gameSceneName = "Game";
    [SerializeField] private float fadeInDuration = 1f;

    [Header("Audio")]
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip gameOverSound;

    /// <summary>
    /// Awake runs once, as the scene loads with the object active and before any Start hides it, so
    /// when ShowGameOver reactivates it later, the canvas group and button listeners are in place.
    /// </summary>
    private void Awake()
    {
        // Immediately deactivate the game over screen
        gameObject.SetActive(false);

        // Uses a CanvasGroup on this object, adding one if none exists, because the fade works
        // only through its alpha.
        if (gameOverCanvasGroup == null)
        {
            gameOverCanvasGroup = GetComponent<CanvasGroup>();
            if (gameOverCanvasGroup == null)
            {
                gameOverCanvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
        }

        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }

        // Setup button listeners
        if (restartButton != null)
        {
            restartButton.onClick.AddListener(RestartGame);
        }
        else
        {
            Debug.LogError("Restart Button not assigned in GameOverManager!");
        }

        if (mainMenuButton != null)
        {
            mainMenuButton.onClick.AddListener(ReturnToMainMenu);
        }
        else
        {
            Debug.LogError("Main Menu Button not assigned in GameOverManager!");
        }
    }

    public void ShowGameOver()
    {
        // Stop the music immediately before starting any animations
        if (StageMusicManager.Instance != null)
        {
            StageMusicManager.Instance.StopMusic();
        }

        // Activate the game over screen
        gameObject.SetActive(true);
        StartCoroutine(FadeInGameOver());
    }

    private IEnumerator FadeInGameOver()
    {
        // Play game over sound if assigned
        if (gameOverSound != null && audioSource != null)
        {
            audioSource.PlayOneShot(gameOverSound);
        }

        // Fade in animation
        float elapsedTime = 0f;
        gameOverCanvasGroup.alpha = 0f;

        while (elapsedTime < fadeInDuration)
        {
            elapsedTime += Time.unscaledDeltaTime; // Use unscaledDeltaTime since we might be paused
            gameOverCanvasGroup.alpha = elapsedTime / fadeInDuration;
            yield return null;
        }

        gameOverCanvasGroup.alpha = 1f;
        // Time stops only after the fade ends; the fade uses unscaled time, so an earlier pause
        // does not stall it.
        Time.timeScale = 0f;
    }

    /// <summary>
    /// Restores normal time and deletes every PlayerPrefs key, then writes the saved name back so
    /// the next run can skip or prefill name entry.
    /// </summary>
    private void ResetGameState()
    {
        Time.timeScale = 1f;
        
        // Store player name before resetting PlayerPrefs
        string playerName = PlayerPrefs.GetString("PlayerName", "");
        
        // Reset PlayerPrefs but keep player name
        PlayerPrefs.DeleteAll();
        if (!string.IsNullOrEmpty(playerName))
        {
            PlayerPrefs.SetString("PlayerName", playerName);
        }
        
        // Reset physics settings
        Physics2D.IgnoreLayerCollision(9, 11, false);
    }

    private void RestartGame()
    {
        ResetGameState();
        
        // Ensure music starts right away
        if (StageMusicManager.Instance != null)
        {
            StageMusicManager.Instance.PlayStageMusic(1);
        }
        
        // This must come after ResetGameState, because its DeleteAll would erase the flag; Save
        // writes the flag to storage before the scene changes.
        PlayerPrefs.SetInt("IsRestart", 1);
        PlayerPrefs.Save();
        
        gameObject.SetActive(false);
        SceneManager.LoadScene(gameSceneName);
    }

    private void ReturnToMainMenu()
    {
        ResetGameState();
        
        gameObject.SetActive(false);
        SceneManager.LoadScene(mainMenuSceneName);
    }

    /// <summary>
    /// Removes the listeners added in Awake so the buttons no longer call into this object after it
    /// is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if (restartButton != null)
        {
            restartButton.onClick.RemoveListener(RestartGame);
        }
        
        if (mainMenuButton != null)
        {
            mainMenuButton.onClick.RemoveListener(ReturnToMainMenu);
        }
    }
}
