/*
 * Plays looping menu music and gives the start and quit buttons a click sound before the scene
 * changes. PlayGame loads the scene after the active one in build order; QuitGame loads the
 * GameModes scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour
{
    [Header("Audio Settings")]
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip buttonClickSound;
    [SerializeField] private AudioClip backgroundMusic;
    
    // Start is called before the first frame update
    void Start()
    {
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }

        if (backgroundMusic != null)
        {
            audioSource.clip = backgroundMusic;
            audioSource.loop = true;
            audioSource.Play();
        }
    }
    
    // Called when START button is clicked
    public void PlayGame()
    {
        if (buttonClickSound != null)
        {
            audioSource.PlayOneShot(buttonClickSound);
        }
        // Add a small delay to allow the sound to play
        Invoke("LoadGameScene", 0.2f);
    }

    /// <summary>
    /// The index is relative to the active scene, so from build index 0 this loads index 1; the 0.2
    /// second Invoke before it counts scaled time.
    /// </summary>
    private void LoadGameScene()
    {
        // Load the next scene in the build settings
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }

    // Called when QUIT button is clicked
    public void QuitGame() {
        if (buttonClickSound != null)
        {
            audioSource.PlayOneShot(buttonClickSound);
        }
        // Add a small delay to allow the sound to play
        Invoke("LoadGameModesScene", 0.2f);
    }
    private void LoadGameModesScene()
    {
        SceneManager.LoadScene("GameModes");
    }
}
