/*
 * Decides the maze race. The first OnMazeCompleted call names the winner on the win panel that
 * MazeGenerator hands over; later calls change nothing. When the bot wins, the panda stops.
 * RestartGame reloads the active scene, and IsTransitioning stays true until that scene is gone.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MazeGame.Core;

namespace MazeGame
{
    public class GameManager : MonoBehaviour
    {
        private GameObject winPanel;
        private Text winText;

        private bool raceDecided;
        private bool isTransitioning;

        public void SetWinPanel(GameObject panel, Text text)
        {
            winPanel = panel;
            winText = text;
        }

        public void OnMazeCompleted(bool playerWon)
        {
            if (raceDecided) return;
            raceDecided = true;

            winPanel.SetActive(true);
            winText.text = playerWon ? "You win!" : "The bot wins!";

            if (!playerWon)
            {
                FindObjectOfType<PandaController>().DisableMovement();
            }
        }

        public void RestartGame()
        {
            isTransitioning = true;
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        public bool IsTransitioning()
        {
            return isTransitioning;
        }
    }
}
