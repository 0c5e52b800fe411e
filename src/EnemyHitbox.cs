/*
 * Deals a fixed amount of damage to a Player-tagged collider when it first overlaps, passing
 * itself as the damage source.
 */
using UnityEngine;

public class EnemyHitbox : MonoBehaviour
{
    public float damage = 10f;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            // PlayerHealth must sit on the same object as the collider that entered.
            PlayerHealth ph = other.GetComponent<PlayerHealth>();
            if (ph != null) ph.TakeDamage(damage, transform);
        }
    }
}
