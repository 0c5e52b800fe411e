/*
 * Drives a two-phase boss that patrols around its spawn point, chases the player inside the
 * detection range and attacks inside the attack range. Update picks one of these each frame from
 * the distance to the player. Attacks only set cooldowns and animator triggers; animation events
 * then call the public hitbox and attack-end methods, and BossHitbox reads the damage getters.
 * TakeDamage lowers health and starts a knockback coroutine that pauses the AI. It switches to
 * phase two once at the health threshold, which speeds movement and shortens cooldowns, and runs
 * Die at zero health, which shows the death screen and destroys the boss.
 */
using UnityEngine;
using System.Collections;

public class BossAI : MonoBehaviour
{
    [Header("Patrol")]
    public float speed = 2f;
    public float moveDistance = 4f;

    [Header("Detection")]
    public float detectionRange = 7f;
    public float attackRange = 1.5f;

    [Header("Attack")]
    public float attackDamage1 = 15f;
    public float attackDamage2 = 25f;
    public float attackCooldown1 = 1.2f;
    public float attackCooldown2 = 3f;

    [Header("Health & Phase")]
    public float maxHealth = 150f;
    /// <summary>
    /// Fraction of maxHealth at or below which phase two starts; with 150 max health and 0.5, that
    /// is 75 health or less.
    /// </summary>
    public float phase2Threshold = 0.5f;

    [Header("Phase 2 Modifiers")]
    public float phase2SpeedMultiplier = 1.4f;
    /// <summary>
    /// Multiplies both attack cooldowns in phase two, so 1.2 s becomes 0.84 s and 3 s becomes 2.1
    /// s.
    /// </summary>
    public float phase2CooldownMultiplier = 0.7f;

    [Header("Knockback")]
    public float knockbackForce = 6f;
    public float knockbackDuration = 0.2f;
    public float knockbackUpForce = 3f;

    [Header("Death Screen")]
    public BossDeathScreen deathScreen;
    public float deathScreenDelay = 1.5f;

    [Header("Refs")]
    public GameObject hitbox1;
    public GameObject hitbox2;

    private float _currentHealth;
    /// <summary>
    /// Cooldown timers count down every active frame and start at zero, so the first attack in
    /// range can fire at once; an attack fires when its timer is zero or below.
    /// </summary>
    private float _attackTimer1;
    private float _attackTimer2;
    private bool _movingRight = true;
    private Vector2 _startPos;
    /// <summary>
    /// Height recorded at Start that knockback clamps to and snaps back to, so the boss is taken to
    /// start standing on the ground.
    /// </summary>
    private float _groundY;
    private Transform _player;
    private Animator _anim;
    private BossPhase _currentPhase = BossPhase.PhaseOne;
    private bool _isDead;
    private bool _isAttacking;
    private bool _isKnockedBack;

    public enum BossPhase { PhaseOne, PhaseTwo }

    void Start()
    {
        _anim = GetComponent<Animator>();
        _startPos = transform.position;
        _groundY = transform.position.y;
        _currentHealth = maxHealth;

        if (hitbox1 != null) hitbox1.SetActive(false);
        if (hitbox2 != null) hitbox2.SetActive(false);

        // The player is looked up once; if no object tagged Player exists at Start, Update returns
        // early for the life of the boss.
        GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
        if (playerObj != null) _player = playerObj.transform;
    }

    void Update()
    {
        if (_isDead || _player == null) return;

        // Returning here also freezes both cooldown timers for as long as the knockback lasts.
        if (_isKnockedBack) return;  // skip AI while knocked back

        _attackTimer1 -= Time.deltaTime;
        _attackTimer2 -= Time.deltaTime;

        float dist = Vector2.Distance(transform.position, _player.position);

        // Ranges are tested from the nearest outward, so if attackRange were not smaller than
        // detectionRange the chase branch would never be reached.
        if (dist <= attackRange)
        {
            ChooseAttack();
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
        float currentSpeed = GetCurrentSpeed();
        UpdateWalkAnimation(currentSpeed);
        if (_movingRight)
        {
            transform.Translate(Vector2.right * currentSpeed * Time.deltaTime);
            // Turns once the boss is moveDistance past the start x on either side, so it walks
            // between startX minus and plus moveDistance.
            if (transform.position.x - _startPos.x >= moveDistance)
            { _movingRight = false; Flip(); }
        }
        else
        {
            transform.Translate(Vector2.left * currentSpeed * Time.deltaTime);
            if (_startPos.x - transform.position.x >= moveDistance)
            { _movingRight = true; Flip(); }
        }
    }

    void ChasePlayer()
    {
        float currentSpeed = GetCurrentSpeed();
        // Chasing runs at 1.5 times patrol speed: 3 units per second in phase one and 2.8 × 1.5 =
        // 4.2 in phase two with the default values.
        UpdateWalkAnimation(currentSpeed * 1.5f);
        float dir = _player.position.x > transform.position.x ? 1 : -1;
        transform.Translate(Vector2.right * dir * currentSpeed * 1.5f * Time.deltaTime);
        if (dir > 0 && !_movingRight) { _movingRight = true; Flip(); }
        if (dir < 0 && _movingRight) { _movingRight = false; Flip(); }
    }

    void UpdateWalkAnimation(float speed)
    {
        if (_anim != null)
            _anim.SetFloat("Speed", speed);
    }

    void ChooseAttack()
    {
        if (_anim != null)
            _anim.SetFloat("Speed", 0f);

        // Phase two prefers the heavy attack whenever its cooldown has run out and falls back to
        // attack 1 otherwise; phase one only ever uses attack 1. While both timers are running,
        // the boss just stands still.
        if (_currentPhase == BossPhase.PhaseTwo && _attackTimer2 <= 0)
        {
            PerformAttack2();
        }
        else if (_attackTimer1 <= 0)
        {
            PerformAttack1();
        }
    }

    void PerformAttack1()
    {
        float cooldown = _currentPhase == BossPhase.PhaseTwo
            ? attackCooldown1 * phase2CooldownMultiplier
            : attackCooldown1;

        _attackTimer1 = cooldown;
        _isAttacking = true;
        FacePlayer();

        if (_anim != null)
            _anim.SetTrigger("Attack1");
    }

    void PerformAttack2()
    {
        float cooldown = _currentPhase == BossPhase.PhaseTwo
            ? attackCooldown2 * phase2CooldownMultiplier
            : attackCooldown2;

        _attackTimer2 = cooldown;
        _isAttacking = true;
        FacePlayer();

        if (_anim != null)
            _anim.SetTrigger("Attack2");
    }

    // Called by Animation Events
    public void EnableHitbox1() => EnableHitbox(hitbox1);
    public void DisableHitbox1() { if (hitbox1 != null) hitbox1.SetActive(false); }
    public void EnableHitbox2() => EnableHitbox(hitbox2);
    public void DisableHitbox2() { if (hitbox2 != null) hitbox2.SetActive(false); }
    public void OnAttackEnd() { _isAttacking = false; }

    public float GetAttack1Damage() => attackDamage1;
    public float GetAttack2Damage() => attackDamage2;

    /// <summary>
    /// A null source applies the damage without any knockback.
    /// </summary>
    public void TakeDamage(float amount, Transform source = null)
    {
        if (_isDead) return;
        _currentHealth -= amount;

        if (_anim != null)
            _anim.SetTrigger("Hit");

        if (source != null)
        {
            // Pushes the boss away from the source: +1 when it stands to the right of the source,
            // otherwise -1, which includes equal x.
            float xDir = (transform.position.x > source.position.x) ? 1f : -1f;
            // Stopping all coroutines makes every hit restart knockback from full upward speed
            // rather than running two routines that move the boss at once; the Invoke that shows
            // the death screen is not a coroutine and is unaffected.
            StopAllCoroutines();
            StartCoroutine(KnockbackRoutine(xDir));
        }
        // Phase is checked before death, so a hit that drops health from above the threshold
        // straight to zero still enters phase two in the same call.
        CheckPhaseTransition();
        if (_currentHealth <= 0) Die();
    }

    /// <summary>
    /// Moves the boss along an arc without physics: horizontal speed knockbackForce, and vertical
    /// speed starting at knockbackUpForce and falling by 30 per second. With the defaults it rises
    /// for 0.1 s and ends the 0.2 s about 1.2 units away, while the y clamp keeps it from sinking
    /// below its start height.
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

        // Snaps exactly to ground height, since the last frame can leave the boss slightly above
        // it.
        transform.position = new Vector3(transform.position.x, _groundY, transform.position.z);
        _isKnockedBack = false;
    }

    void CheckPhaseTransition()
    {
        // The PhaseOne check makes the transition happen only once.
        if (_currentPhase == BossPhase.PhaseOne && _currentHealth / maxHealth <= phase2Threshold)
        {
            _currentPhase = BossPhase.PhaseTwo;
            OnEnterPhaseTwo();
        }
    }

    void OnEnterPhaseTwo()
    {
        Debug.Log("Boss entered Phase 2!");
    }

    void Die()
    {
        // Setting _isDead first makes Update and TakeDamage ignore the boss from here on. The
        // death screen appears after deathScreenDelay, 1.5 s by default, and the object is
        // destroyed 0.1 s later, at 1.6 s.
        _isDead = true;
        if (_anim != null) _anim.SetBool("IsDead", true);

        // Disable collider so player can walk through the body
        Collider2D col = GetComponent<Collider2D>();
        if (col != null) col.enabled = false;

        // Switching both hitboxes off keeps an attack cut short by death from leaving a live
        // hitbox behind.
        if (hitbox1 != null) hitbox1.SetActive(false);
        if (hitbox2 != null) hitbox2.SetActive(false);

        // Show death screen after a short delay (let the death animation play)
        Invoke(nameof(ShowDeathScreen), deathScreenDelay);

        // Destroy only after death screen has shown
        Destroy(gameObject, deathScreenDelay + 0.1f);
    }

    void ShowDeathScreen()
    {
        if (deathScreen != null)
            deathScreen.Show();
    }

    float GetCurrentSpeed()
    {
        return _currentPhase == BossPhase.PhaseTwo
            ? speed * phase2SpeedMultiplier
            : speed;
    }

    void FacePlayer()
    {
        if (_player == null) return;
        bool playerIsRight = _player.position.x > transform.position.x;
        if (playerIsRight && !_movingRight) { _movingRight = true; Flip(); }
        if (!playerIsRight && _movingRight) { _movingRight = false; Flip(); }
    }

    void EnableHitbox(GameObject hb) { if (hb != null) hb.SetActive(true); }

    /// <summary>
    /// Mirrors the sprite by negating the x scale; callers update _movingRight together with it, so
    /// each flip matches a change of heading.
    /// </summary>
    void Flip()
    {
        Vector3 s = transform.localScale;
        s.x *= -1;
        transform.localScale = s;
    }

    /// <summary>
    /// Draws both ranges in the editor when the boss is selected: detection in yellow, attack in
    /// red.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, detectionRange);
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, attackRange);
    }
}
