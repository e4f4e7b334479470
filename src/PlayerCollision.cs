/*
 * Handles the player's side of enemy contact and death. An enemy collision costs one health point
 * through HealthManager and starts a timed invulnerability with sprite blinking. Update polls the
 * shared health value and runs the death sequence once it reaches zero. Death hands off to
 * PlayerController.OnDeath, spawns particles, turns off the collider and destroys the object after
 * a delay, with isDead and isInvulnerable gating each path.
 */
using UnityEngine;

public class PlayerCollision : MonoBehaviour
{
    //Effect for dying
    [Header("Death Effects")]
    [SerializeField] private GameObject deathParticlesPrefab;

    private bool isInvulnerable = false;
    private bool isDead = false;

    private void Start()
    {
        Debug.Log("Player components check:");
        Debug.Log($"Rigidbody2D: {GetComponent<Rigidbody2D>() != null}");
        Debug.Log($"Collider2D: {GetComponent<Collider2D>() != null}");
    }

    private void Update()
    {
        // Polling the health every frame means death follows whenever the shared value reaches
        // zero or below, not only right after a hit here.
        if (!isDead && HealthManager.Instance.GetCurrentHealth() <= 0)
        {
            Die();
        }
    }

    [Header("Invulnerability Settings")]
    [SerializeField] private float invulnerabilityDuration = 3f;
    [SerializeField] private float blinkRate = 0.2f;

    [Header("Layer Settings")]
    [SerializeField] private int playerLayer = 9;
    [SerializeField] private int enemyLayer = 11;

    [SerializeField] private float destroyDelay = 2f;

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (isDead) return;
        
        // OnCollisionEnter2D fires only on a new contact, so resting against an enemy does not
        // keep dealing damage.
        if (collision.gameObject.CompareTag("Enemy") && !isInvulnerable)
        {
            Debug.Log("Enemy hit detected - Dealing damage");
            HealthManager.Instance.TakeDamage(1);
            StartCoroutine(GetHurt());
        }
    }

    private void Die()
    {
        if (isDead) return;
        
        isDead = true;

        PlayerController playerController = GetComponent<PlayerController>();
        if (playerController != null)
        {
            playerController.OnDeath();
        }

        if (deathParticlesPrefab != null)
        {
            Instantiate(deathParticlesPrefab, transform.position, Quaternion.identity);
        }

        var collider = GetComponent<Collider2D>();
        if (collider != null)
        {
            // Turning off the collider stops any further contacts while the death animation and
            // delayed destroy run.
            collider.enabled = false;
        }
        
        StartCoroutine(DestroyAfterDelay());
    }

    private System.Collections.IEnumerator DestroyAfterDelay()
    {
        yield return new WaitForSeconds(destroyDelay);
        Destroy(gameObject);
    }

    private System.Collections.IEnumerator GetHurt()
    {
        isInvulnerable = true;
        // Contacts between the configured player and enemy layers are switched off for the whole
        // window and switched back on when it ends.
        Physics2D.IgnoreLayerCollision(playerLayer, enemyLayer, true);
        StartCoroutine(BlinkEffect());
        yield return new WaitForSeconds(invulnerabilityDuration);

        Physics2D.IgnoreLayerCollision(playerLayer, enemyLayer, false);
        isInvulnerable = false;
    }

    /// <summary>
    /// GetHurt's coroutine dies with the object, so a window cut short by death or a scene load
    /// switches the player and enemy contacts back on here.
    /// </summary>
    private void OnDestroy()
    {
        Physics2D.IgnoreLayerCollision(playerLayer, enemyLayer, false);
    }

    private System.Collections.IEnumerator BlinkEffect()
    {
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer == null) yield break;

        // The loop ends on the first toggle after GetHurt clears the flag; with 3 s and 0.2 s the
        // sprite flips about 15 times, then is forced visible.
        while (isInvulnerable)
        {
            spriteRenderer.enabled = !spriteRenderer.enabled;
            yield return new WaitForSeconds(blinkRate);
        }

        spriteRenderer.enabled = true;
    }
}
