/*
 * Shows collected stars by filling images in array order. Start empties every fill, and each
 * CollectStar call sets the next one to full; calls beyond the array length only log a warning.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarUIManager : MonoBehaviour
{
    [SerializeField] private Image[] starOutlines; // Star outline images
    [SerializeField] private Image[] starFills;    // Star fill images
    /// <summary>
    /// Index of the next fill image to light; after two calls it is 2, so the third call fills
    /// starFills[2].
    /// </summary>
    private int collectedStars = 0;

    public void CollectStar()
    {
        Debug.Log("StarUIManager: CollectStar method called. Current collected stars: " + collectedStars);
        
        // Check if we still have stars to collect
        if (collectedStars < starFills.Length)
        {
            // Fill the star that corresponds to the collectedStars index
            if (starFills != null && starFills.Length > collectedStars && starFills[collectedStars] != null)
            {
                starFills[collectedStars].fillAmount = 1; // Fully fill the star
                Debug.Log($"StarUIManager: Filled star {collectedStars + 1}");
            }
            else
            {
                Debug.LogWarning($"StarUIManager: Star fill Image not found for star {collectedStars + 1}");
            }

            // Advanced even when the image is missing, so an unassigned slot is skipped rather
            // than blocking later stars.
            collectedStars++; // Increment the count of collected stars
        }
        else
        {
            Debug.LogWarning("StarUIManager: Attempting to collect more stars than available UI elements.");
        }
    }

    private void Start()
    {
        // Initialize all star fills to empty
        foreach (var fill in starFills)
        {
            if (fill != null)
            {
                fill.fillAmount = 0; // Start with fills empty
            }
            else
            {
                Debug.LogWarning("StarUIManager: A star fill Image is not assigned.");
            }
        }
        Debug.Log($"StarUIManager: Initialized with {starFills.Length} stars.");
    }
}
