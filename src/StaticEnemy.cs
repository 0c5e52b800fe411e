/*
 * Hazard that damages a Player-tagged collider carrying PlayerHealth on contact and keeps damaging
 * it while it stays inside.
 */
using UnityEngine;

public class StaticEnemy : MonoBehaviour
{
    [Header("Damage")]
    public float damage = 20f;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player")) return;
        PlayerHealth ph = other.GetComponent<PlayerHealth>();
        if (ph != null)
            ph.TakeDamage(damage, transform);
    }

    /// <summary>
    /// Stay messages repeat every physics step during the overlap, so the damage keeps coming for
    /// as long as the player remains, on top of the hit on entry.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        if (!other.CompareTag("Player")) return;
        PlayerHealth ph = other.GetComponent<PlayerHealth>();
        if (ph != null)
            ph.TakeDamage(damage, transform);
    }
}
