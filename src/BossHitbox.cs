/*
 * Trigger on a child of the boss that damages the player on overlap, taking the amount from the
 * parent BossAI for whichever attack this hitbox is set to.
 */
using UnityEngine;

public class BossHitbox : MonoBehaviour
{
    public bool isAttack2 = false;
    private BossAI _boss;

    void Awake()
    {
        _boss = GetComponentInParent<BossAI>();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        Debug.Log("BossHitbox triggered by: " + other.gameObject.name + " tag: " + other.tag);

        // Colliders of the boss itself, or of anything under a BossAI, are ignored before the
        // Player tag is checked.
        if (other.gameObject == _boss.gameObject) return;
        if (other.GetComponentInParent<BossAI>() != null) return;
        if (!other.CompareTag("Player")) return;

        PlayerHealth ph = other.GetComponentInParent<PlayerHealth>();
        if (ph == null) { Debug.Log("PlayerHealth not found!"); return; }

        float dmg = isAttack2 ? _boss.GetAttack2Damage() : _boss.GetAttack1Damage();
        Debug.Log($"Dealing {dmg} damage to player");
        ph.TakeDamage(dmg, transform);
    }
}
