/*
 * Maps menu buttons to scene loads. Three scene names are set in the Inspector, and a separate
 * action quits the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuNavigation : MonoBehaviour
{
    [Header("Scene Names")]
    [Tooltip("Name of the first game mode scene as it appears in Build Settings")]
    public string gameMode1SceneName = "GameMode1";
    
    [Tooltip("Name of the second game mode scene as it appears in Build Settings")]
    public string gameMode2SceneName = "GameMode2";

    [Tooltip("Name of the third game mode scene as it appears in Build Settings")]
    public string gameMode3SceneName = "GameMode3";

    // Called by the GameMode1 button
    public void LoadGameMode1Scene()
    {
        LoadSceneByName(gameMode1SceneName);
    }
    
    // Called by the GameMode2 button
    public void LoadGameMode2Scene()
    {
        LoadSceneByName(gameMode2SceneName);
    }
    
    public void LoadGameMode3Scene() 
    {
        LoadSceneByName(gameMode3SceneName);
    }
    
    // Helper method to load scenes with error handling
    private void LoadSceneByName(string sceneName)
    {
        // An empty Inspector field is caught here and logged, so no load is attempted.
        if (string.IsNullOrEmpty(sceneName))
        {
            Debug.LogError("Scene name is not set!");
            return;
        }
        
        // Any exception thrown by the load is logged, so a bad scene name leaves the player on the
        // menu rather than breaking the button handler.
        try
        {
            SceneManager.LoadScene(sceneName);
        }
        catch (System.Exception e)
        {
            Debug.LogError($"Error loading scene {sceneName}: {e.Message}");
        }
    }

    // Called by the Quit button
    public void QuitGame() 
    {
        // Application.Quit closes a built player and has no effect in the Editor.
        Application.Quit();
    }
}
