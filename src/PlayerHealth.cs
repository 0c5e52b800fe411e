/*
 * Tracks the player's health, invincibility and knockback timers, and raises events on damage, on
 * each health change and on death. Health is stored on GameStateManager after every change and
 * read back in Awake. Respawn restores full health and asks PlayerController2D to pause input.
 * Death waits deathFreezeDelay seconds before handing off to DeathManager.
 */
using UnityEngine;

public class PlayerHealth : MonoBehaviour
{
    [Header("Health")]
    public float maxHealth = 100f;

    [Header("Invincibility")]
    public float invincibilityDuration = 0.5f;

    [Header("Knockback")]
    public float knockbackForce = 8f;
    public float knockbackDuration = 0.2f;

    [Header("Death")]
    public float deathFreezeDelay = 0.5f; // seconds before timeScale drops

    private float _currentHealth;
    private float _invincibilityTimer;
    private float _knockbackTimer;
    private Rigidbody2D _rb;
    private Animator _animator;

    public bool IsKnockedBack => _knockbackTimer > 0f;
    public float CurrentHealth => _currentHealth;
    public bool IsDead { get; private set; }

    public event System.Action OnDamaged;
    public event System.Action OnHealthChanged; // fires on damage + heal
    public event System.Action OnDied;

    private void Awake()
    {
        _rb       = GetComponent<Rigidbody2D>();
        _animator = GetComponent<Animator>();

        // A saved value of zero or less counts as none, so the player starts at maxHealth.
        if (GameStateManager.Instance != null && GameStateManager.Instance.SavedHealth > 0f)
            _currentHealth = GameStateManager.Instance.SavedHealth;
        else
            _currentHealth = maxHealth;
    }

    /// <summary>
    /// Fires once at start so listeners see the starting value before any damage or heal.
    /// </summary>
    private void Start() => OnHealthChanged?.Invoke();

    private void Update()
    {
        if (_invincibilityTimer > 0f) _invincibilityTimer -= Time.deltaTime;
        if (_knockbackTimer > 0f) _knockbackTimer -= Time.deltaTime;
    }

    public void TakeDamage(float amount, Transform source = null)
    {
        if (IsDead) return;
        // Any damage during the invincibility window, fall damage included, is dropped rather than
        // queued.
        if (_invincibilityTimer > 0f) return;

        _currentHealth -= amount;
        // Knockback, events and saving run before the death check, so OnDamaged still fires on the
        // killing hit.
        _invincibilityTimer = invincibilityDuration;

        ApplyKnockback(source);
        OnDamaged?.Invoke();
        OnHealthChanged?.Invoke();
        SaveState();

        Debug.Log($"Player took {amount} damage. Health: {_currentHealth}/{maxHealth}");

        if (_currentHealth <= 0f) Die();
    }

    public void InstantKill()
    {
        if (IsDead) return;
        // Skips invincibility and knockback, and OnDamaged is not raised.
        _currentHealth = 0f;
        OnHealthChanged?.Invoke();
        SaveState();
        Die();
    }

    public void Heal(float amount)
    {
        if (IsDead) return;
        _currentHealth = Mathf.Min(_currentHealth + amount, maxHealth);
        OnHealthChanged?.Invoke();
        SaveState();
        Debug.Log($"Player healed {amount}. Health: {_currentHealth}/{maxHealth}");
    }

    public void Respawn()
    {
        IsDead = false;
        _currentHealth = maxHealth;
        _invincibilityTimer = invincibilityDuration;
        _knockbackTimer = 0f;

        if (_rb != null) _rb.linearVelocity = Vector2.zero;

        // Play revive, suppress input briefly
        if (_animator != null)
        {
            _animator.ResetTrigger("Die");
            _animator.SetBool("IsDead", false);
            _animator.SetTrigger("Revive");
        }

        // Input is paused for reviveAnimationDuration through the controller's ReviveRoutine when
        // a controller is attached.
        GetComponent<PlayerController2D>()?.BeginRevive();

        SaveState();
        OnHealthChanged?.Invoke();
        Debug.Log("Player respawned.");
    }

    private void SaveState()
    {
        if (GameStateManager.Instance != null)
            GameStateManager.Instance.SavedHealth = _currentHealth;
    }

    private void ApplyKnockback(Transform source)
    {
        if (_rb == null || source == null) return;
        // Pushes away from the source; if both share a position the direction is zero, so no force
        // is added but the knockback timer still runs.
        Vector2 dir = ((Vector2)(transform.position - source.position)).normalized;
        _rb.linearVelocity = Vector2.zero;
        _rb.AddForce(dir * knockbackForce, ForceMode2D.Impulse);
        _knockbackTimer = knockbackDuration;
    }

    private void Die()
    {
        if (IsDead) return;
        IsDead = true;
        Debug.Log("Player died.");

        if (_rb != null) _rb.linearVelocity = Vector2.zero;

        if (_animator != null)
        {
            _animator.ResetTrigger("Revive");
            _animator.SetTrigger("Die");
            _animator.SetBool("IsDead", true);
        }

        OnDied?.Invoke();

        // Small delay to let the animation start before timeScale drops
        StartCoroutine(NotifyDeathManagerAfterDelay());
    }

    private System.Collections.IEnumerator NotifyDeathManagerAfterDelay()
    {
        // This wait counts scaled time, so it finishes before the freeze. With no DeathManager in
        // the scene, the game is frozen by setting timeScale to zero.
        yield return new WaitForSeconds(deathFreezeDelay);

        DeathManager dm = FindFirstObjectByType<DeathManager>();
        if (dm != null)
            dm.Die();
        else
            Time.timeScale = 0f;
    }
}
