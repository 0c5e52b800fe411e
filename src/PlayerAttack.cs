/*
 * Deals one melee hit: every EnemyAI or BossAI owning a collider inside a circle around the attack
 * point takes attackDamage once, with the attack point passed as the knockback source.
 * PlayerController2D calls PerformAttack when the attack input is pressed.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerAttack : MonoBehaviour
{
    [Header("Attack Point")]
    public Transform attackPoint; // empty child GameObject placed in front of player

    [Header("Attack")]
    public float attackDamage = 20f;
    public float attackRange = 1.2f;

    [Header("Debug")]
    public bool showDebugLogs = true;

    public void PerformAttack()
    {
        // Falls back to the player's own position when no attack point is assigned; the gizmo
        // below uses the same rule.
        Vector2 center = attackPoint != null ? attackPoint.position : transform.position;
        Collider2D[] hits = Physics2D.OverlapCircleAll(center, attackRange);

        if (showDebugLogs) Debug.Log($"Attack! Found {hits.Length} colliders.");

        // An enemy made of several colliders would otherwise be found once per collider; these
        // lists keep it to one hit per swing.
        List<EnemyAI> hitEnemies = new List<EnemyAI>();
        List<BossAI> hitBosses = new List<BossAI>();

        foreach (Collider2D hit in hits)
        {
            if (hit.gameObject == gameObject) continue;

            // Pass the attackPoint position as the knockback source so the enemy
            // is always knocked away from where the sword actually hits, not from
            // the player's centre.
            Transform knockbackSource = attackPoint != null ? attackPoint : transform;

            // GetComponentInParent lets a collider on a child object count as a hit on its owner.
            EnemyAI e = hit.GetComponentInParent<EnemyAI>();
            if (e != null && !hitEnemies.Contains(e))
            {
                hitEnemies.Add(e);
                e.TakeDamage(attackDamage, knockbackSource);
                if (showDebugLogs) Debug.Log($"Hit enemy {e.gameObject.name} for {attackDamage}");
            }

            BossAI b = hit.GetComponentInParent<BossAI>();
            if (b != null && !hitBosses.Contains(b))
            {
                hitBosses.Add(b);
                b.TakeDamage(attackDamage, knockbackSource);
                if (showDebugLogs) Debug.Log($"Hit boss {b.gameObject.name} for {attackDamage}");
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        Vector2 center = attackPoint != null ? attackPoint.position : transform.position;
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(center, attackRange);
    }
}
