/*
 * Reads raw axis input each frame, reduces it to a single-axis direction and picks a facing sprite
 * animation; FixedUpdate then eases the Rigidbody2D velocity toward that direction with
 * SmoothDamp. Update writes the movement field and FixedUpdate reads it, so input and physics stay
 * in step without extra calls. Touching an "End" trigger latches hasReachedEnd, and
 * DisableMovement latches isDisabled. Either flag makes both loops return early after the velocity
 * has been set to zero. Reaching the end also raises onReachedEnd and reports to GameManager.
 */
using UnityEngine;
using UnityEngine.Events;

namespace MazeGame.Core
{
    [RequireComponent(typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpriteRenderer))]
    public class PandaController : MonoBehaviour
    {
        [Header("Movement Settings")]
        [SerializeField] private float moveSpeed = 3.2f;
        /// <summary>
        /// Approximate seconds SmoothDamp takes to reach the input direction while input is held;
        /// decelerationTime replaces it once input drops below 0.1.
        /// </summary>
        [SerializeField] private float accelerationTime = 0.1f;
        [SerializeField] private float decelerationTime = 0.1f;

        [Header("Animation Settings")]
        [SerializeField] private float animationSpeed = 0.15f;
        /// <summary>
        /// UpdateAnimation reads each array at indices 0 to 2 only; an index past an array's length
        /// leaves the current sprite unchanged.
        /// </summary>
        [SerializeField] private Sprite[] idleDownSprites;
        [SerializeField] private Sprite[] idleUpSprites;
        [SerializeField] private Sprite[] walkDownSprites;
        [SerializeField] private Sprite[] walkUpSprites;
        [SerializeField] private Sprite[] walkSideSprites;

        [Header("Events")]
        public UnityEvent onReachedEnd;

        private bool isDisabled = false;

        private Rigidbody2D rb;
        private CircleCollider2D playerCollider;
        private SpriteRenderer spriteRenderer;
        private bool hasReachedEnd = false;
        private Vector2 movement;
        /// <summary>
        /// smoothedMovement is the eased direction actually applied to the body, and it is zeroed
        /// whenever movement must stop at once.
        /// </summary>
        private Vector2 smoothedMovement;
        private Vector2 currentVelocity;  // For SmoothDamp
        private bool isSetup = false;

        // Animation states
        private enum PandaState
        {
            IdleDown,
            IdleUp,
            IdleSide,
            WalkingDown,
            WalkingUp,
            WalkingSide
        }

        /// <summary>
        /// Last non-idle input direction; it starts pointing down, so the first idle frames use
        /// idleDownSprites.
        /// </summary>
        private Vector2 lastMovementDirection = Vector2.down;
        private float animationTimer = 0f;
        private int currentFrame = 0;
        private PandaState currentState = PandaState.IdleDown;

        private void Awake()
        {
            // RequireComponent guarantees the three components exist, so SetupComponents fetches
            // them without null checks.
            SetupComponents();
        }

        private void SetupComponents()
        {
            // Guards against configuring twice; only Awake calls this method.
            if (isSetup) return;

            rb = GetComponent<Rigidbody2D>();
            playerCollider = GetComponent<CircleCollider2D>();
            spriteRenderer = GetComponent<SpriteRenderer>();

            // Set up physics properties for smooth movement
            rb.gravityScale = 0f;
            rb.linearDamping = 3f;
            rb.constraints = RigidbodyConstraints2D.FreezeRotation;
            // Continuous detection keeps the small collider from passing through thin walls
            // between physics steps.
            rb.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
            rb.interpolation = RigidbodyInterpolation2D.Interpolate;
            rb.bodyType = RigidbodyType2D.Dynamic;
            rb.mass = 1f;

            // Set up collider
            playerCollider.radius = 0.2f;
            playerCollider.offset = new Vector2(0f, 0.1f);

            // Set sprite properties
            spriteRenderer.sortingOrder = 1;

            // Initialize sprite
            if (idleDownSprites != null && idleDownSprites.Length > 0)
            {
                spriteRenderer.sprite = idleDownSprites[0];
            }

            isSetup = true;
        }

        public void DisableMovement()
        {
            isDisabled = true;
            // Zeroing the SmoothDamp state as well as the velocity means any later movement starts
            // from rest instead of resuming at the old speed.
            rb.linearVelocity = Vector2.zero;
            smoothedMovement = Vector2.zero;
            currentVelocity = Vector2.zero;
            movement = Vector2.zero;

            // Set idle animation matching the last movement direction
            if (lastMovementDirection.y > 0)
            {
                currentState = PandaState.IdleUp;
            }
            else if (Mathf.Abs(lastMovementDirection.x) > Mathf.Abs(lastMovementDirection.y))
            {
                currentState = PandaState.IdleSide;
            }
            else
            {
                currentState = PandaState.IdleDown;
            }
        }

        private void Update()
        {
            // Once either flag is set, input and animation stop for good; neither flag is cleared
            // anywhere in this class.
            if (hasReachedEnd || isDisabled) return;

            HandleInput();
            UpdateAnimationState();
            UpdateAnimation();
        }

        private void HandleInput()
        {
            // Get raw input without smoothing
            float horizontal = Input.GetAxisRaw("Horizontal");
            float vertical = Input.GetAxisRaw("Vertical");

            // Prioritize horizontal movement
            if (Mathf.Abs(horizontal) > 0.1f)
            {
                vertical = 0f;  // Disable vertical movement when moving horizontally
            }

            // Normalizing gives length 1 for any non-zero input, so speed does not depend on how
            // far an analog stick is pushed; (0, 0) stays zero.
            movement = new Vector2(horizontal, vertical).normalized;
        }

        private void UpdateAnimationState()
        {
            // Update animation state based on movement
            if (movement.magnitude < 0.1f)
            {
                // When idle, maintain the last movement direction
                if (lastMovementDirection.y > 0)
                {
                    currentState = PandaState.IdleUp;
                }
                else if (Mathf.Abs(lastMovementDirection.x) > Mathf.Abs(lastMovementDirection.y))
                {
                    currentState = PandaState.IdleSide;
                }
                else
                {
                    currentState = PandaState.IdleDown;
                }
            }
            else
            {
                // Stored before choosing the state so later idle frames and DisableMovement face
                // the same way.
                lastMovementDirection = movement;
                
                // Determine movement direction based on the dominant axis
                if (Mathf.Abs(movement.x) > Mathf.Abs(movement.y))
                {
                    currentState = PandaState.WalkingSide;
                    // Side sprites are mirrored when moving left (x < 0); idle states leave flipX
                    // as the last walk set it.
                    spriteRenderer.flipX = movement.x < 0;
                }
                else if (movement.y > 0)
                {
                    currentState = PandaState.WalkingUp;
                    spriteRenderer.flipX = false;
                }
                else
                {
                    currentState = PandaState.WalkingDown;
                    spriteRenderer.flipX = false;
                }
            }
        }

        private void UpdateAnimation()
        {
            animationTimer += Time.deltaTime;
            if (animationTimer >= animationSpeed)
            {
                animationTimer = 0f;
                // The frame index cycles 0, 1, 2 across all states, so a state change continues
                // from the current index instead of restarting at 0; the timer resets to 0,
                // dropping any leftover time.
                currentFrame = (currentFrame + 1) % 3;  // 3 frames per animation

                // Use unified switch statement for both idle and walking animations
                Sprite[] currentSprites = currentState switch
                {
                    PandaState.IdleDown => idleDownSprites,
                    PandaState.IdleUp => idleUpSprites,
                    PandaState.WalkingDown => walkDownSprites,
                    PandaState.WalkingUp => walkUpSprites,
                    PandaState.IdleSide or PandaState.WalkingSide => walkSideSprites,
                    _ => idleDownSprites
                };

                // Skips null or short arrays instead of throwing; a two-sprite array keeps its
                // previous sprite while currentFrame is 2.
                if (currentSprites != null && currentSprites.Length > currentFrame)
                {
                    spriteRenderer.sprite = currentSprites[currentFrame];
                }
            }
        }

        private void FixedUpdate()
        {
            // On each physics step the smoothing time switches to decelerationTime as soon as
            // input is released, and smoothedMovement times moveSpeed becomes the velocity, e.g.
            // full input gives 3.2 units per second at the default speed.
            if (hasReachedEnd || isDisabled) return;

            // Apply smoothed movement
            smoothedMovement = Vector2.SmoothDamp(
                smoothedMovement, 
                movement, 
                ref currentVelocity, 
                movement.magnitude > 0.1f ? accelerationTime : decelerationTime
            );

            // Set velocity based on smoothed movement
            rb.linearVelocity = smoothedMovement * moveSpeed;
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            // Hitting a Wall-tagged collider drops the eased direction to zero, so the next
            // FixedUpdate accelerates from rest; currentVelocity is left as it was.
            if (collision.gameObject.CompareTag("Wall"))
            {
                rb.linearVelocity = Vector2.zero;
                smoothedMovement = Vector2.zero;
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // The flags let this fire at most once, and never after DisableMovement.
            if (other.CompareTag("End") && !hasReachedEnd && !isDisabled)
            {
                hasReachedEnd = true;
                rb.linearVelocity = Vector2.zero;  // Stop immediately
                onReachedEnd?.Invoke();
                Debug.Log("Maze Completed!");
                
                // Notify GameManager
                GameManager gameManager = FindObjectOfType<GameManager>();
                if (gameManager != null)
                {
                    // Passes true, where both bots in MazeGame.Maze pass false.
                    gameManager.OnMazeCompleted(true);
                }
            }
        }
    }
}
