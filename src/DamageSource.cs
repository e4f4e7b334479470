/*
 * Deals a fixed damage amount to any object with EnemyHealth that enters this trigger collider.
 */
using UnityEngine;

public class DamageSource : MonoBehaviour
{
    [SerializeField] private int damageAmount = 2;
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.GetComponent<EnemyHealth>())
        {
            other.gameObject.GetComponent<EnemyHealth>().TakeDamage(damageAmount);
        }
    }
}
