/*
 * Melee enemy that patrols around its spawn point, chases the player inside the detection range
 * and attacks inside the attack range, choosing one each frame in Update by distance. Each attack
 * switches its hitbox on for 0.2 s and resets a cooldown. Taking damage from a source can push it
 * with a physics impulse, and reaching zero health disables the component and destroys the object
 * after 1.5 s. It implements IDamageable through the one-argument TakeDamage.
 */
using UnityEngine;
using System.Collections;

public class EnemyAI : MonoBehaviour, IDamageable
{
    [Header("Patrol")]
    public float speed = 2f;
    public float moveDistance = 3f;

    [Header("Detection")]
    public float detectionRange = 4f;
    public float attackRange = 1f;

    [Header("Attack")]
    public float attackDamage = 10f;
    public float attackCooldown = 1f;

    [Header("Health")]
    public float maxHealth = 30f;

    [Header("Knockback")]
    public float knockbackForce = 8f;
    public float knockbackDuration = 0.3f;
    public float knockbackUpForce = 5f;

    [Header("Refs")]
    public GameObject hitbox;

    private float _currentHealth;
    /// <summary>
    /// Counts down each frame and starts at zero, so the first attack in range happens at once;
    /// with the default 1 s cooldown the enemy attacks at most once per second.
    /// </summary>
    private float _attackTimer;
    private bool _movingRight = true;
    private Vector2 _startPos;
    private float _groundY;
    private Transform _player;
    private Animator _anim;
    private bool _isKnockedBack;

    void Start()
    {
        _anim = GetComponent<Animator>();
        _startPos = transform.position;
        _groundY = transform.position.y;
        _currentHealth = maxHealth;
        if (hitbox != null) hitbox.SetActive(false);

        GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
        if (playerObj != null)
            _player = playerObj.transform;
    }

    void Update()
    {
        // Without a player found at Start, the enemy never moves.
        if (_player == null) return;

        if (_isKnockedBack) return;

        _attackTimer -= Time.deltaTime;

        float dist = Vector2.Distance(transform.position, _player.position);

        if (dist <= attackRange)
        {
            Attack();
        }
        else if (dist <= detectionRange)
        {
            ChasePlayer();
        }
        else
        {
            Patrol();
        }
    }

    void Patrol()
    {
        if (_movingRight)
        {
            transform.Translate(Vector2.right * speed * Time.deltaTime);
            // Turns at moveDistance from the start x on either side; with the defaults it walks
            // between startX - 3 and startX + 3 at 2 units per second.
            if (transform.position.x - _startPos.x >= moveDistance)
            { _movingRight = false; Flip(); }
        }
        else
        {
            transform.Translate(Vector2.left * speed * Time.deltaTime);
            if (_startPos.x - transform.position.x >= moveDistance)
            { _movingRight = true; Flip(); }
        }
    }

    void ChasePlayer()
    {
        float dir = _player.position.x > transform.position.x ? 1 : -1;
        // Chase speed is 1.5 times patrol speed, 3 units per second by default, and the sprite
        // flips whenever the player crosses to the other side.
        transform.Translate(Vector2.right * dir * speed * 1.5f * Time.deltaTime);
        if (dir > 0 && !_movingRight) { _movingRight = true; Flip(); }
        if (dir < 0 && _movingRight) { _movingRight = false; Flip(); }
    }

    void Attack()
    {
        // In range with the timer still running, nothing happens; the enemy also stands still
        // because Update does not reach the chase branch.
        if (_attackTimer > 0) return;
        _attackTimer = attackCooldown;
        if (_anim != null) _anim.SetTrigger("Attack");
        EnableHitbox();
        // The hitbox stays on for a fixed 0.2 s, however long the attack animation runs.
        Invoke(nameof(DisableHitbox), 0.2f);
    }

    public void TakeDamage(float amount, Transform source = null)
    {
        _currentHealth -= amount;
        if (_anim != null) _anim.SetTrigger("Hit");
        if (source != null)
        {
            // Knockback needs a Rigidbody2D; without one the damage still applies but the enemy is
            // not moved.
            Rigidbody2D rb = GetComponent<Rigidbody2D>();
            if (rb != null)
            {
                // The direction points from the source to the enemy, and velocity is cleared
                // before an impulse of fixed size 5, so every hit pushes equally hard. If the
                // source and the enemy share a position, the normalized vector is zero and there
                // is no push.
                Vector2 knockDir = ((Vector2)(transform.position - source.position)).normalized;
                rb.linearVelocity = Vector2.zero;
                rb.AddForce(knockDir * 5f, ForceMode2D.Impulse);
            }
        }
        if (_currentHealth <= 0) Die();
    }

    void Die()
    {
        if (_anim != null) _anim.SetBool("Dead", true);
        Collider2D col = GetComponent<Collider2D>();
        if (col != null) col.enabled = false;
        DisableHitbox();
        // Disabling the component stops Update, so the enemy no longer moves or attacks during the
        // 1.5 s before it is destroyed.
        enabled = false;
        Destroy(gameObject, 1.5f);
    }

    void Flip()
    {
        Vector3 s = transform.localScale;
        s.x *= -1;
        transform.localScale = s;
    }

    /// <summary>
    /// Arc motion: horizontal speed knockbackForce, and upward speed starting at knockbackUpForce
    /// and dropping by 30 per second, with y clamped to the start height. With the defaults the
    /// enemy rises for about 0.17 s and covers about 2.4 units in 0.3 s.
    /// </summary>
    IEnumerator KnockbackRoutine(float xDir)
    {
        _isKnockedBack = true;
        float timer = 0f;
        float verticalVelocity = knockbackUpForce;

        while (timer < knockbackDuration)
        {
            float xMove = xDir * knockbackForce * Time.deltaTime;
            verticalVelocity -= 30f * Time.deltaTime;
            float yMove = verticalVelocity * Time.deltaTime;

            Vector3 newPos = transform.position + new Vector3(xMove, yMove, 0f);
            newPos.y = Mathf.Max(newPos.y, _groundY);
            transform.position = newPos;

            timer += Time.deltaTime;
            yield return null;
        }

        transform.position = new Vector3(transform.position.x, _groundY, transform.position.z);
        _isKnockedBack = false;
    }

    public void EnableHitbox() { if (hitbox != null) hitbox.SetActive(true); }
    public void DisableHitbox() { if (hitbox != null) hitbox.SetActive(false); }

    /// <summary>
    /// Calls without a source never cause knockback.
    /// </summary>
    public void TakeDamage(float amount) => TakeDamage(amount, null);

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, detectionRange);
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, attackRange);
    }
}
