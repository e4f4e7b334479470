/*
 * Counts stars the player touches: each trigger with the star tag plays a sound, fills the next UI
 * star and destroys the star. Once the count reaches the level total, it tells PortalController
 * that all stars are collected.
 */
using UnityEngine;

public class StarCollector : MonoBehaviour
{
    [SerializeField] private StarUIManager starUIManager; // Reference to StarUIManager instance
    [SerializeField] private string starTag = "Star"; // Tag for collecting stars
    [SerializeField] private AudioClip starCollectSound; // Sound when collecting a star
    /// <summary>
    /// Found or added in Start; the sound plays here rather than on the star, which is destroyed
    /// right after.
    /// </summary>
    private AudioSource audioSource;
    [SerializeField] private int totalStarsInLevel = 3; // Total stars in the level
    [SerializeField] private PortalController portalController; // Reference to PortalController instance

    /// <summary>
    /// Counted here independently of StarUIManager's own display count.
    /// </summary>
    private int collectedStars = 0; // Track collected stars

    private void Start()
    {
        audioSource = GetComponent<AudioSource>();
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>(); // Add AudioSource if not present
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag(starTag)) // Check if the object is a star
        {
            CollectStar(collision.gameObject);
        }
    }

    private void CollectStar(GameObject star)
    {
        // Play sound
        if (audioSource != null && starCollectSound != null)
        {
            audioSource.PlayOneShot(starCollectSound);
        }

        // Update the UI
        if (starUIManager != null)
        {
            starUIManager.CollectStar();
        }

        // Increment collected star count
        collectedStars++;

        // Remove the star from the game
        Destroy(star);

        // Check if all stars are collected
        if (collectedStars >= totalStarsInLevel && portalController != null)
        {
            portalController.OnAllStarsCollected(); // Notify PortalController
        }
    }
}
