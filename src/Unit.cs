/*
 * Moves an enemy along grid paths toward the player and kills it when it touches a barrier. Start
 * finds the target and sends a first request to PathRequestManager. Update sends a fresh request
 * every pathUpdateInterval seconds, and OnPathFound restarts the FollowPath coroutine after each
 * successful result. Die and OnDisable set flags that every step checks, so a late callback or
 * coroutine frame never moves a dying or disabled unit; OnEnable lets a unit that is not dying ask
 * for paths again.
 */
using System.Collections;
using UnityEngine;

public class Unit : MonoBehaviour
{
    [Header("Movement Settings")]
    [SerializeField] protected float speed = 5f;
    [SerializeField] protected float pathUpdateInterval = 0.5f;
    [SerializeField] protected float destroyDelay = 1f;
    [SerializeField] protected string barrierTag = "Barrier";
    [SerializeField] protected string playerTag = "Player";
    
    public Transform target;
    
    protected Vector2[] path;
    protected int targetIndex;
    protected float lastPathUpdateTime;
    private Rigidbody2D rb;
    private Knockback knockback;
    /// <summary>
    /// Set by OnDisable and by Die, and cleared by OnEnable unless the unit is dying; while it is
    /// true, the unit makes no new path requests and no moves.
    /// </summary>
    private bool isDestroyed;
    
    protected Animator animator;
    protected bool isDying = false;
    
    protected const string DEATH_TRIGGER = "Death";

    private void Awake()
    {
        knockback = GetComponent<Knockback>();
    }

    private void OnEnable()
    {
        isDestroyed = isDying;
    }

    private void OnDisable()
    {
        isDestroyed = true;
        StopAllCoroutines();
    }

    private void FixedUpdate()
    {
        if (knockback.GettingKnockedBack)
        {
            return;
        }
    }

    protected virtual void Start()
    {
        animator = GetComponent<Animator>();
        if (animator == null)
        {
            Debug.LogWarning("No Animator component found on unit!");
        }
        InitializeTarget();
    }

    /// <summary>
    /// Used only when no target was assigned in the Inspector. It takes the first object tagged
    /// playerTag and requests a path at once rather than waiting for Update's interval.
    /// </summary>
    protected virtual void InitializeTarget()
    {
        if (target == null)
        {
            GameObject player = GameObject.FindGameObjectWithTag(playerTag);
            if (player != null)
            {
                target = player.transform;
                if (!isDestroyed)
                {
                    PathRequestManager.RequestPath(transform.position, target.position, OnPathFound);
                }
            }
            else
            {
                Debug.LogWarning($"No object with tag {playerTag} found in scene!");
            }
        }
    }

    protected virtual void Update()
    {
        // With the default 0.5 seconds, a unit asks for a new path about twice a second, and each
        // request joins the shared queue behind other units' requests.
        if (!isDying && !isDestroyed && target != null && Time.time - lastPathUpdateTime > pathUpdateInterval)
        {
            lastPathUpdateTime = Time.time;
            PathRequestManager.RequestPath(transform.position, target.position, OnPathFound);
        }
    }

    public virtual void OnPathFound(Vector2[] newPath, bool pathSuccessful)
    {
        if (pathSuccessful && !isDying && !isDestroyed)
        {
            path = newPath;
            targetIndex = 0;
            // The coroutine is stopped and started by name because StopCoroutine with a string
            // only stops coroutines that were started with that string; this ends the walk along
            // the old path.
            StopCoroutine("FollowPath");
            StartCoroutine("FollowPath");
        }
    }

    protected virtual IEnumerator FollowPath()
    {
        if (path == null || path.Length == 0) yield break;

        Vector2 currentWaypoint = path[0];

        while (true)
        {
            if (isDying || isDestroyed)
            {
                yield break;
            }

            // Exact equality works because MoveTowards lands exactly on the waypoint once the
            // waypoint is within one step. At speed 5 and a 0.02 second frame, one step is 0.1
            // units.
            if ((Vector2)transform.position == currentWaypoint)
            {
                targetIndex++;
                if (targetIndex >= path.Length)
                {
                    yield break;
                }
                currentWaypoint = path[targetIndex];
            }

            if (!isDestroyed && !knockback.GettingKnockedBack)
            {
                transform.position = Vector2.MoveTowards(transform.position, currentWaypoint, speed * Time.deltaTime);
            }
            yield return null;
        }
    }

    protected virtual void Die()
    {
        // Stops a trigger and a collision from both running the death sequence for the same
        // contact.
        if (isDying) return;
        
        isDying = true;
        isDestroyed = true;
        StopAllCoroutines();
        
        if (TryGetComponent<Rigidbody2D>(out var rb))
        {
            rb.linearVelocity = Vector2.zero;
            rb.simulated = false;
        }
        
        if (animator != null && animator.isActiveAndEnabled)
        {
            animator.SetTrigger(DEATH_TRIGGER);
        }
        
        // The object stays for destroyDelay seconds (1 by default) so the Death animation can
        // play; physics is already off, so the object neither moves nor collides meanwhile.
        Destroy(gameObject, destroyDelay);
    }

    protected virtual void OnTriggerEnter2D(Collider2D other)
    {
        if (!isDestroyed && other.CompareTag(barrierTag) && !isDying)
        {
            Die();
        }
    }

    protected virtual void OnCollisionEnter2D(Collision2D collision)
    {
        if (!isDestroyed && collision.gameObject.CompareTag(barrierTag) && !isDying)
        {
            Die();
        }
    }

    public virtual void OnDrawGizmos() {
		if (path != null) {
			// Draws only the waypoints not yet reached; it links the unit to its current waypoint
			// and links each later waypoint to the one before it.
			for (int i = targetIndex; i < path.Length; i ++) {
				Gizmos.color = Color.black;
				Gizmos.DrawCube(path[i], Vector3.one);

				if (i == targetIndex) {
					Gizmos.DrawLine(transform.position, path[i]);
				}
				else {
					Gizmos.DrawLine(path[i-1],path[i]);
				}
			}
		}
	}
}
