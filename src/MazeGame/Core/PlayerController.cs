/*
 * Reads raw axes in Update, normalizes them so diagonals are not faster, and in FixedUpdate sets
 * the Rigidbody2D velocity directly to that direction times moveSpeed, with no easing. Entering an
 * "End" trigger latches hasReachedEnd once, which stops both loops and raises onReachedEnd.
 */
using UnityEngine;
using UnityEngine.Events;

namespace MazeGame.Core
{
    public class PlayerController : MonoBehaviour
    {
        [Header("Movement Settings")]
        [SerializeField] private float moveSpeed = 5f;

        [Header("Events")]
        public UnityEvent onReachedEnd;

        private Rigidbody2D rb;
        private CircleCollider2D playerCollider;
        private bool hasReachedEnd = false;
        private Vector2 movement;

        private void Start()
        {
            rb = GetComponent<Rigidbody2D>();
            // Missing physics components are added at runtime; the 0.4 radius applies only to a
            // collider created here, not to one already present.
            if (rb == null)
            {
                rb = gameObject.AddComponent<Rigidbody2D>();
            }

            playerCollider = GetComponent<CircleCollider2D>();
            if (playerCollider == null)
            {
                playerCollider = gameObject.AddComponent<CircleCollider2D>();
                playerCollider.radius = 0.4f;
            }

            // Set up physics properties
            rb.gravityScale = 0;
            rb.linearDamping = 2f;
            rb.constraints = RigidbodyConstraints2D.FreezeRotation;
            rb.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
            rb.interpolation = RigidbodyInterpolation2D.Interpolate;
            rb.bodyType = RigidbodyType2D.Dynamic;
        }

        private void Update()
        {
            if (hasReachedEnd) return;

            float horizontal = Input.GetAxisRaw("Horizontal");
            float vertical = Input.GetAxisRaw("Vertical");
            // Diagonal input (1, 1) normalizes to about (0.71, 0.71), which keeps the speed at
            // moveSpeed.
            movement = new Vector2(horizontal, vertical).normalized;
        }

        private void FixedUpdate()
        {
            if (hasReachedEnd) return;

            rb.linearVelocity = movement * moveSpeed;
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision.gameObject.CompareTag("Wall"))
            {
                // The velocity is cleared, but FixedUpdate sets it again from the held input on
                // the next physics step.
                rb.linearVelocity = Vector2.zero;
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.CompareTag("End") && !hasReachedEnd)
            {
                hasReachedEnd = true;
                onReachedEnd?.Invoke();
                Debug.Log("Maze Completed!");
            }
        }
    }
}
