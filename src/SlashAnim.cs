/*
 * Destroys its own GameObject once the attached particle system has no live particles left.
 */
using UnityEngine;

public class SlashAnim : MonoBehaviour
{
    ParticleSystem ps;

    private void Awake() {
        ps = GetComponent<ParticleSystem>();
    }

    private void Update() 
    {
        if (ps && !ps.IsAlive()) DestroySelf();
    }

    public void DestroySelf() {
        Destroy(gameObject);
    }
}
