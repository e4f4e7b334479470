/*
 * Shows the UI root when the scene starts, and wires the quit button to load the "GameModes"
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    [SerializeField] private GameObject uiRoot;
    [SerializeField] private Button quitButton;

    void Awake()
    {
        quitButton.onClick.AddListener(QuitGame);
    }

    void Start()
    {
        ActivateUI();
    }

    public void ActivateUI()
    {
        uiRoot.SetActive(true);
    }

    void QuitGame()
    {
        Debug.Log("Returning to Game Modes...");
        SceneManager.LoadScene("GameModes");
    }
}
