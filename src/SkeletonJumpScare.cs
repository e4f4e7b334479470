/*
 * Drives a skeleton that lies dormant until an object tagged Player comes within range, then
 * rises, plays a scare sound and half a second later runs right until a short box cast hits the
 * wall layer, after which it collapses and is destroyed a second later. Update polls distance only
 * while dormant, and FixedUpdate checks for walls only while active. The isActivated and isDead
 * flags gate each stage, so activation and death each happen once.
 */
using UnityEngine;

public class SkeletonJumpScare : MonoBehaviour
{
    [Header("Components")]
    private Animator animator;
    private Rigidbody2D rb;
    private BoxCollider2D boxCollider;
    private AudioSource audioSource;
    

    [Header("Audio")]
    [SerializeField] private AudioClip jumpscareSound;
    [SerializeField] private LayerMask wallLayer;
    [SerializeField, Range(0f, 1f)] private float volume = 1f;

    [Header("Settings")]
    [SerializeField] private float detectionRange = 3f;
    [SerializeField] private float runSpeed = 5f;

    [Header("States")]
    private bool isActivated = false;
    private bool isDead = false;

    [Header("Debug")]
    [SerializeField] private bool showDebugLog = true;

    void Start()
    {
        animator = GetComponent<Animator>();
        rb = GetComponent<Rigidbody2D>();
        boxCollider = GetComponent<BoxCollider2D>();
        audioSource = GetComponent<AudioSource>();
        
        // Setup audio source
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }
        audioSource.playOnAwake = false;
        audioSource.volume = volume;

        if (animator == null)
        {
            Debug.LogError("Animator component missing on skeleton!");
            return;
        }

        // Ignore collision with player
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            Collider2D playerCollider = player.GetComponent<Collider2D>();
            if (playerCollider != null && boxCollider != null)
            {
                // Lets the player pass through the skeleton's box collider instead of being
                // blocked or pushed by it.
                Physics2D.IgnoreCollision(boxCollider, playerCollider, true);
            }
        }

        // Start in dead state, waiting to be activated
        animator.Play("Dead");
        // Kinematic keeps the dormant body still, unaffected by gravity or pushes, until Activate
        // switches it to Dynamic.
        rb.bodyType = RigidbodyType2D.Kinematic;
    }

    void Update()
    {
        if (isDead)
        {
            return;
        }

        // Wait for player to come close
        if (!isActivated)
        {
            CheckForPlayer();
        }
    }

    void FixedUpdate()
    {
        if (isActivated && !isDead)
        {
            CheckWallCollision();
        }
    }

    void CheckForPlayer()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player == null) 
        {
            return;
        }

        float distance = Vector2.Distance(transform.position, player.transform.position);
        if (distance <= detectionRange)
        {
            Activate();
        }
    }

    void Activate()
    {
        // The flag is set first so Update stops polling. The run is scheduled 0.5 seconds later so
        // Rise plays first, and Die cancels it if a wall is hit within that window.
        isActivated = true;
        animator.Play("Rise");
        rb.bodyType = RigidbodyType2D.Dynamic;
        
        // Play jumpscare sound
        if (jumpscareSound != null && audioSource != null)
        {
            audioSource.clip = jumpscareSound;
            audioSource.Play();
            if (showDebugLog) Debug.Log("Playing jumpscare sound");
        }
        
        if (showDebugLog) Debug.Log("Skeleton activated!");

        // Start running after rise animation
        Invoke("StartRunning", 0.5f);
    }

    void StartRunning()
    {
        // Velocity is set once here, not every step, so as a Dynamic body its later motion is left
        // to physics such as gravity or contacts.
        rb.linearVelocity = new Vector2(runSpeed, 0);
        animator.Play("Run");
        if (showDebugLog) Debug.Log("Skeleton started running");
    }

    void CheckWallCollision()
    {
        // Simple wall collision using box cast in facing direction
        ContactFilter2D filter = new ContactFilter2D();
        filter.SetLayerMask(wallLayer);
        filter.useLayerMask = true;
        
        RaycastHit2D[] hits = new RaycastHit2D[1];
        // Sweeps the skeleton's own collider box 0.1 units to the right against wallLayer only;
        // the one-element buffer means count is 0 or 1.
        int count = Physics2D.BoxCast(
            boxCollider.bounds.center,
            boxCollider.bounds.size,
            0f,
            Vector2.right,
            filter,
            hits,
            0.1f // distance to check
        );

        if (count > 0 && !isDead)
        {
            Die();
        }
    }

    void Die()
    {
        isDead = true;
        CancelInvoke("StartRunning");
        rb.linearVelocity = Vector2.zero;
        // Zeroing velocity and switching to Kinematic freeze the body in place while the Dead
        // animation plays before destruction.
        rb.bodyType = RigidbodyType2D.Kinematic;
        animator.Play("Dead");
        
        // Stop jumpscare sound
        if (audioSource != null && audioSource.isPlaying)
        {
            audioSource.Stop();
            if (showDebugLog) Debug.Log("Stopped jumpscare sound");
        }
        
        if (showDebugLog) Debug.Log("Skeleton died!");
        
        // Destroy after a short delay to let death animation play
        Destroy(gameObject, 1f);
    }

    void OnDrawGizmos()
    {
        // Draw wall check area
        if (boxCollider != null && isActivated && !isDead)
        {
            Gizmos.color = Color.red;
            // Outlines the box shifted by the same 0.1 units as the cast's end position, only
            // while the skeleton is active and alive.
            Gizmos.DrawWireCube(
                boxCollider.bounds.center + Vector3.right * 0.1f,
                boxCollider.bounds.size
            );
        }
    }
}
