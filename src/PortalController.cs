/*
 * Plays the portal reveal once all stars are collected. It freezes every Enemy-tagged object,
 * raises a Cinemachine virtual camera's priority to pan to the portal, and activates and opens the
 * portal. Then it pans back and unfreezes the enemies. The portalRevealed flag limits the sequence
 * to one run. PauseEnemies stores the enemies it froze and the scripts it turned off, so
 * ResumeEnemies restores exactly those and skips any destroyed in between.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;

public class PortalController : MonoBehaviour
{
    [Header("Portal Settings")]
    [SerializeField] private GameObject portalObject;
    [SerializeField] private Animator portalAnimator;
    [SerializeField] private float cameraMoveDuration = 1.5f;
    [SerializeField] private float portalRevealDelay = 6.0f; // Delay before portal reveal
    [SerializeField] private float returnDelay = 1.5f;      // Delay before camera returns
    
    [Header("References")]
    [SerializeField] private CinemachineStateDrivenCamera mainCamera;
    [SerializeField] private CinemachineVirtualCamera portalCamera;
    [SerializeField] private LayerMask enemyLayer;
    
    /// <summary>
    /// Set at the start of the sequence, so calls that arrive during the reveal do not start a
    /// second one.
    /// </summary>
    private bool portalRevealed = false;
    /// <summary>
    /// Read once in Start; the portal camera's priority during the reveal is set relative to it.
    /// </summary>
    private int originalMainPriority;
    private GameObject[] enemies;
    private List<MonoBehaviour> pausedScripts = new List<MonoBehaviour>();
    
    /// <summary>
    /// Hides the portal and drops the portal camera to priority 0, so the main camera is live from
    /// the start.
    /// </summary>
    private void Start()
    {
        // Initialize portal state
        if (portalObject != null)
            portalObject.SetActive(false);
            
        // Store original priority
        if (mainCamera != null)
            originalMainPriority = mainCamera.Priority;
            
        // Ensure portal camera starts with low priority
        if (portalCamera != null)
            portalCamera.Priority = 0;
    }
    
    // Called when all stars are collected
    public void OnAllStarsCollected()
    {
        if (!portalRevealed)
            StartCoroutine(RevealPortalSequence());
    }

    private void PauseEnemies()
    {
        enemies = GameObject.FindGameObjectsWithTag("Enemy");
        foreach (GameObject enemy in enemies)
        {
            // Disable movement scripts
            var scripts = enemy.GetComponents<MonoBehaviour>();
            foreach (var script in scripts)
            {
                if (script.enabled) pausedScripts.Add(script);
                script.enabled = false;
            }

            // Stop physics movement
            if (enemy.TryGetComponent<Rigidbody2D>(out var rb))
            {
                // Velocity is cleared and simulation turned off, so Rigidbody2D motion and
                // contacts stop while the enemy is frozen.
                rb.linearVelocity = Vector2.zero;
                rb.simulated = false;
            }

            // Stop animations
            if (enemy.TryGetComponent<Animator>(out var animator))
            {
                // An Animator speed of 0 holds the current animation frame.
                animator.speed = 0f;
            }
        }
    }

    private void ResumeEnemies()
    {
        if (enemies != null)
        {
            foreach (GameObject enemy in enemies)
            {
                // Enemies destroyed during the reveal compare equal to null here and are skipped.
                if (enemy != null)
                {
                    // Re-enable movement scripts
                    var scripts = enemy.GetComponents<MonoBehaviour>();
                    foreach (var script in scripts)
                    {
                        if (pausedScripts.Contains(script)) script.enabled = true;
                    }

                    // Resume physics
                    if (enemy.TryGetComponent<Rigidbody2D>(out var rb))
                    {
                        rb.simulated = true;
                    }

                    // Resume animations
                    if (enemy.TryGetComponent<Animator>(out var animator))
                    {
                        animator.speed = 1f;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Cinemachine makes the highest-priority camera live, so with a main priority of 10 the portal
    /// camera gets 15 and takes over, and setting it back to 0 returns control. With default
    /// timings the sequence lasts about 9 seconds: 1.5 for the pan, 6 with the portal shown and 1.5
    /// for the pan back, all in scaled time.
    /// </summary>
    private IEnumerator RevealPortalSequence()
    {
        portalRevealed = true;
        
        // Pause enemy behavior
        PauseEnemies();
        
        // Switch to portal camera
        if (portalCamera != null && mainCamera != null)
        {
            // Increase priority to make portal camera active
            portalCamera.Priority = originalMainPriority + 5;
            
            // Wait for camera transition
            yield return new WaitForSeconds(cameraMoveDuration);
        }
        
        // Show the portal and trigger activation animation
        if (portalObject != null)
        {
            portalObject.SetActive(true);
            if (portalAnimator != null)
            {
                // The portal object is activated first so its Animator is running when the Open
                // trigger is set.
                portalAnimator.SetTrigger("Open");
            }
        }
        
        // Wait before returning
        yield return new WaitForSeconds(portalRevealDelay);
        
        // Return to main camera
        if (mainCamera != null && portalCamera != null)
        {
            // Decrease priority to make main camera active again
            portalCamera.Priority = 0;
            
            // Wait for transition back to main camera
            yield return new WaitForSeconds(returnDelay);
        }

        // Resume enemy behavior
        ResumeEnemies();
    }
}
