/*
 * Drives the player body from the Input System's generated PlayerControls. Update reads the move
 * vector and feeds the animator, and FixedUpdate moves the Rigidbody2D and flips the sprite toward
 * the mouse. OnDeath freezes all of this through the shared isDead flag, and
 * IsDeathAnimationFinished lets other code wait for the death clip.
 */
using UnityEngine;
using Cinemachine;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so with more than one player the last one to wake is the instance.
    /// </summary>
    public static PlayerController Instance;

    [Header("Movement Settings")]
    [SerializeField] private float moveSpeed = 1f;
    
    [Header("Audio Settings")]
    [SerializeField] private AudioClip deathSound;
    [SerializeField] private float deathSoundVolume = 1f;

    [Header("Animation Settings")]
    [SerializeField] private float deathAnimationLength = 1f;

    private PlayerControls playerControls;
    private Vector2 movement;
    private Rigidbody2D rb;
    private Animator animator;
    private SpriteRenderer spriteRenderer;
    private AudioSource audioSource;
    private bool isDead = false;

    private bool facingLeft;
    public bool FacingLeft { get {return facingLeft; } set { facingLeft = value; }}

    void Awake()
    {
        Instance = this;
        // Created here because OnEnable runs after Awake and needs the object before calling
        // Enable.
        playerControls = new PlayerControls();
        rb = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        audioSource = GetComponent<AudioSource>();
        if (audioSource == null)
        {
            // Added at runtime so the death sound can still play; playOnAwake is off so it stays
            // silent until PlayOneShot.
            audioSource = gameObject.AddComponent<AudioSource>();
            audioSource.playOnAwake = false;
        }
    }

    private void OnEnable() {
        playerControls.Enable();
    }

    private void Update() 
    {
        if (!isDead) // Stop reading inputs if the player is dead
        {
            PlayerInput();
        }
    }

    private void PlayerInput()
    {
        if (!isDead) // Ignore movement if the player is dead
        {
            movement = playerControls.Movement.Move.ReadValue<Vector2>();

            animator.SetFloat("moveX", movement.x);
            animator.SetFloat("moveY", movement.y);
        }
    }

    private void FixedUpdate() 
    {
        if (!isDead) // Stop movement updates if the player is dead
        {
            Move();
            AdjustPlayerFacingDirection();
        }
    }

    private void Move()
    {
        // Scaled by fixedDeltaTime because it runs in FixedUpdate: with moveSpeed 1 and a 0.02 s
        // step, a full-length input moves 0.02 units per step.
        rb.MovePosition(rb.position + movement * (moveSpeed * Time.fixedDeltaTime));
    }

    private void AdjustPlayerFacingDirection()
    {
        Vector3 mousePos = Input.mousePosition;
        Vector3 playerScreenPoint = Camera.main.WorldToScreenPoint(transform.position);

        // Compares screen x positions, so a mouse exactly level with the player counts as facing
        // right.
        if (mousePos.x < playerScreenPoint.x)
        {
            spriteRenderer.flipX = true;
            facingLeft = true;
        }
        else
        {
            spriteRenderer.flipX = false;
            facingLeft = false;
        }
    }

    public void OnDeath()
    {
        if (isDead) return; // Prevent duplicate calls
        isDead = true;

        //Stop all movement and input
        rb.linearVelocity = Vector2.zero;
        movement = Vector2.zero;

        //Trigger Death Anim
        animator.SetTrigger("Death");

        //Play Death Sound
        if (deathSound != null && audioSource != null)
        {
            audioSource.PlayOneShot(deathSound, deathSoundVolume);
        }
        else
        {
            Debug.LogWarning("Death sound or AudioSource not set up properly!");
        }

        //Disable player controls
        playerControls.Disable();
    }

    private void OnDisable()
    {
        playerControls.Disable();
    }

    // Checks whether the death animation has finished playing
    public bool IsDeathAnimationFinished()
    {
        if (animator != null)
        {
            AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
            // Returns false while layer 0 is in any other state, including before the Death
            // trigger takes effect; normalizedTime reaches 1 at the end of the first play.
            return stateInfo.IsName("Death") && stateInfo.normalizedTime >= 1f;
        }
        return true; // If no animator, consider it finished
    }
}
