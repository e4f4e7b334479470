/*
 * Shows a name-entry board that pauses the game until a non-blank name is confirmed, then displays
 * the name and unpauses. Start takes one of two paths. After a restart with a saved name, it skips
 * the board and clears the IsRestart flag. Otherwise it shows the board, wires up the input and
 * button, and prefills any saved name. ShowNoticeBoard ties the board's visibility to
 * Time.timeScale.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NoticeBoardSystem : MonoBehaviour
{
    [Header("UI References")]
    [SerializeField] private GameObject noticeBoard;
    [SerializeField] private TMP_InputField playerNameInput;
    [SerializeField] private Button continueButton;
    [SerializeField] private TextMeshProUGUI gameInstructions;
    [SerializeField] private TextMeshProUGUI playerNameDisplay;

    [Header("Settings")]
    [SerializeField, TextArea(3, 5)]
    private string instructions = "Welcome to the game!\n\nInstructions:\n1. Use WASD or Arrow keys to move\n2. Press Space to jump\n3. Collect items and avoid obstacles\n4. Reach the end of each level to progress";

    private void Start()
    {
        // Check if this is a restart
        bool isRestart = PlayerPrefs.HasKey("IsRestart") && PlayerPrefs.GetInt("IsRestart") == 1;
        string savedName = PlayerPrefs.GetString("PlayerName", "");

        if (isRestart && !string.IsNullOrEmpty(savedName))
        {
            // If restarting, use the saved name and skip the notice board
            ShowNoticeBoard(false);
            playerNameDisplay.text = savedName;
            StartGame();
            
            // Clear the restart flag
            PlayerPrefs.DeleteKey("IsRestart");
            PlayerPrefs.Save();
        }
        else
        {
            // Normal first-time start
            ShowNoticeBoard(true);
            
            // Set initial instructions
            gameInstructions.text = instructions;
            
            // Setup continue button listener
            continueButton.onClick.AddListener(OnContinueClicked);
            
            // Disable continue button initially
            continueButton.interactable = false;
            
            // Add listener for input field changes
            playerNameInput.onValueChanged.AddListener(OnNameInputChanged);

            // If player name already exists, prefill it
            if (!string.IsNullOrEmpty(savedName))
            {
                playerNameInput.text = savedName;
                continueButton.interactable = true;
            }
        }
    }

    private void OnNameInputChanged(string newValue)
    {
        // Enable continue button only if there's some text
        continueButton.interactable = !string.IsNullOrWhiteSpace(newValue);
    }

    private void OnContinueClicked()
    {
        // A name made only of spaces is rejected here as well as in OnNameInputChanged, so it is
        // never saved.
        if(string.IsNullOrWhiteSpace(playerNameInput.text))
            return;

        // The name is stored as typed, including any leading or trailing spaces.
        string playerName = playerNameInput.text;
        playerNameDisplay.text = playerName;
        
        // Hide the notice board
        ShowNoticeBoard(false);
        
        // Save player name for future use
        PlayerPrefs.SetString("PlayerName", playerName);
        PlayerPrefs.Save();

        StartGame();
    }

    private void ShowNoticeBoard(bool show)
    {
        noticeBoard.SetActive(show);
        // A time scale of zero halts physics, scaled timers and movement based on Time.deltaTime
        // while the board is up; hiding the board restores normal speed.
        Time.timeScale = show ? 0f : 1f; // Pause/unpause game
    }

    /// <summary>
    /// Only logs the saved name; play resumes through the time scale change in ShowNoticeBoard.
    /// </summary>
    private void StartGame()
    {
        Debug.Log("Game Started with player name: " + PlayerPrefs.GetString("PlayerName"));
    }

    private void OnDestroy()
    {
        // Clean up listeners
        if (continueButton != null)
        {
            continueButton.onClick.RemoveListener(OnContinueClicked);
        }
        if (playerNameInput != null)
        {
            playerNameInput.onValueChanged.RemoveListener(OnNameInputChanged);
        }
    }
}
