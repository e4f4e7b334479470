/*
 * Starts or stops stage music after each scene load, chosen by the scene's build index. A single
 * instance persists across loads and listens to SceneManager.sceneLoaded; duplicates destroy
 * themselves before subscribing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StageMusicController : MonoBehaviour
{
    private static StageMusicController instance;
    private bool isInitialized;
    
    private void Awake()
    {
        // Singleton setup
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            SceneManager.sceneLoaded += OnSceneLoaded;
            isInitialized = true;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        // Only the instance that subscribed unsubscribes, so destroying a duplicate leaves the
        // live subscription in place.
        if (isInitialized)
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Get the current scene index
        int sceneIndex = scene.buildIndex;

        // Start playing music after a frame to ensure StageMusicManager is initialized
        StartCoroutine(PlayMusicWithDelay(sceneIndex));
    }

    /// <summary>
    /// Build index 0 stops the music, 1 and 2 play that stage's track, and any other index leaves
    /// the music as it is.
    /// </summary>
    private System.Collections.IEnumerator PlayMusicWithDelay(int sceneIndex)
    {
        yield return null; // Wait one frame
        
        // Handle music based on current scene
        if (sceneIndex == 0) // MainMenu
        {
            if (StageMusicManager.Instance != null)
            {
                StageMusicManager.Instance.StopMusic();
            }
        }
        else if (sceneIndex == 1 || sceneIndex == 2) // Game Stages
        {
            if (StageMusicManager.Instance != null)
            {
                // Check if this is a restart
                if (PlayerPrefs.HasKey("IsRestart") && PlayerPrefs.GetInt("IsRestart") == 1)
                {
                    // The restart flag is cleared here too, so it lasts only for the first stage
                    // load after a restart.
                    PlayerPrefs.DeleteKey("IsRestart");
                    PlayerPrefs.Save();
                }
                // The build index doubles as the stage number, so index 2 plays stage2Music.
                StageMusicManager.Instance.PlayStageMusic(sceneIndex);
            }
        }
    }
}
