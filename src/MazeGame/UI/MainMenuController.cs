/*
 * Wires three serialized menu buttons to scene loading, panel switching and quitting when the
 * component wakes. The toggle flips each panel separately, so the two panels alternate only if
 * exactly one starts active.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace MazeGame.UI
{
    public class MainMenuController : MonoBehaviour
    {
        [Header("Menu Buttons")]
        [SerializeField] private Button startGameButton;
        [SerializeField] private Button instructionsButton;
        [SerializeField] private Button exitGameButton;

        [Header("Menu Panels")]
        [SerializeField] private GameObject mainMenuPanel;
        [SerializeField] private GameObject instructionsPanel;

        private void Awake()
        {
            // The buttons must be assigned in the Inspector, or AddListener throws here.
            InitializeButtonListeners();
        }

        private void InitializeButtonListeners()
        {
            startGameButton.onClick.AddListener(StartGame);
            instructionsButton.onClick.AddListener(ToggleInstructions);
            exitGameButton.onClick.AddListener(ExitGame);
        }

        private void StartGame()
        {
            // The name must match a scene included in the build.
            SceneManager.LoadScene("MazeGame");
        }

        private void ToggleInstructions()
        {
            // Example: menu active and instructions hidden become menu hidden and instructions
            // shown; pressing again reverses them.
            mainMenuPanel.SetActive(!mainMenuPanel.activeSelf);
            instructionsPanel.SetActive(!instructionsPanel.activeSelf);
        }

        private void ExitGame()
        {
            // The Unity Editor ignores this call.
            Application.Quit();
        }
    }
}
