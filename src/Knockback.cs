/*
 * Pushes a Rigidbody2D away from a damage source and marks the short knockback window as active.
 */
using System.Collections;
using UnityEngine;

public class Knockback : MonoBehaviour
{
    [SerializeField] private float knockBackTime = 0.2f;
    private Rigidbody2D rb;
    public bool GettingKnockedBack { get; private set; }

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    public void GetKnockedBack(Transform damageSource, float knockBackThrust)
    {
        GettingKnockedBack = true;
        // Multiplying by mass makes the change in speed equal knockBackThrust whatever the mass; a
        // thrust of 4 adds 4 units per second directly away from the source.
        Vector2 difference = (transform.position - damageSource.position).normalized * knockBackThrust * rb.mass;
        rb.AddForce(difference, ForceMode2D.Impulse);
        StartCoroutine(KnockRoutine());
    }

    private IEnumerator KnockRoutine()
    {
        yield return new WaitForSeconds(knockBackTime);
        // When the window ends, velocity is zeroed, so the push stops abruptly.
        rb.linearVelocity = Vector2.zero;
        GettingKnockedBack = false;
    }
}
