/*
 * Loads a menu scene named in the Inspector when the assigned button is clicked; the listener is
 * added in Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class s2Menu : MonoBehaviour
{
    [SerializeField] private Button returnToMenuButton;
    [SerializeField] private string menuSceneName = "MainMenu";
    
    void Start()
    {
        // Add listener to return to menu button
        if (returnToMenuButton != null)
        {
            returnToMenuButton.onClick.AddListener(ReturnToMenu);
        }
        else
        {
            Debug.LogWarning("Return to Menu button not assigned in the inspector!");
        }
    }
    
    /// <summary>
    /// Public, so it can also be wired to a button directly in the Inspector; Start adds its own
    /// listener only when returnToMenuButton is set.
    /// </summary>
    public void ReturnToMenu()
    {
        // Load the main menu scene
        SceneManager.LoadScene(menuSceneName);
    }
    
    // Clean up listeners when object is destroyed
    private void OnDestroy()
    {
        if (returnToMenuButton != null)
        {
            returnToMenuButton.onClick.RemoveListener(ReturnToMenu);
        }
    }
}
