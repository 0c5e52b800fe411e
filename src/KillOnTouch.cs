using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Attach to any GameObject that should hurt / kill the player on contact.
/// Supports three modes:
///   InstantKill:    player is killed immediately, bypassing both HP and immunity.
///   OneTimeDamage:  player takes a one-time hit of damageAmount (obeys immunity).
///   DamageOverTime: player takes damageAmount every damageInterval seconds while overlapping (obeys immunity).
/// Requires a Collider2D set as Trigger.
/// </summary>
public class KillOnTouch : MonoBehaviour
{
    // -------------------------------------------------------
    // MODE
    // -------------------------------------------------------
    public enum DamageMode
    {
        InstantKill,
        OneTimeDamage,
        DamageOverTime
    }

    [Header("Mode")]
    public DamageMode mode = DamageMode.OneTimeDamage;

    [Header("Damage (OneTimeDamage / DamageOverTime)")]
    [Tooltip("Amount of damage dealt per hit.")]
    public float damageAmount = 20f;

    [Header("Damage Over Time")]
    [Tooltip("Seconds between each damage tick (DamageOverTime only).")]
    public float damageInterval = 0.5f;
    [Tooltip("Apply the first damage tick immediately on enter, then repeat.")]
    public bool damageOnEnter = true;

    [Header("Knockback Source")]
    [Tooltip("Transform used as the knockback origin. Defaults to this object if left empty.")]
    public Transform knockbackSource;

    [Header("Instant Kill Settings")]
    [Tooltip("Play a death VFX/SFX even on instant kills (optional).")]
    public bool triggerDeathEffects = true;

    [Header("VFX / SFX (optional)")]
    public AudioClip hitSound;
    public GameObject hitVFXPrefab;

    // -------------------------------------------------------
    // PRIVATE STATE
    // -------------------------------------------------------
    private AudioSource _audioSource;
    private Dictionary<PlayerHealth, Coroutine> _dotCoroutines = new Dictionary<PlayerHealth, Coroutine>();

    private void Awake()
    {
        _audioSource = GetComponent<AudioSource>();

        if (knockbackSource == null)
        {
            knockbackSource = transform;
        }

        Collider2D col = GetComponent<Collider2D>();
        if (col != null && !col.isTrigger)
        {
            Debug.LogWarning($"[KillOnTouch] Collider on '{name}' is not a trigger. Setting isTrigger = true.", this);
            col.isTrigger = true;
        }
    }

    // -------------------------------------------------------
    // TRIGGER ENTER
    // -------------------------------------------------------
    private void OnTriggerEnter2D(Collider2D other)
    {
        PlayerHealth ph = other.GetComponent<PlayerHealth>();
        if (ph == null)
        {
            // Not the player — ignore.
            return;
        }

        if (ph.IsDead)
        {
            return;
        }

        switch (mode)
        {
            case DamageMode.InstantKill:
                if (triggerDeathEffects)
                    PlayEffects(other.transform.position);
                ph.InstantKill();
                break;

            case DamageMode.OneTimeDamage:
                PlayEffects(other.transform.position);
                ph.TakeDamage(damageAmount, knockbackSource);
                break;

            case DamageMode.DamageOverTime:
                // Start a repeating coroutine per player.
                if (!_dotCoroutines.ContainsKey(ph))
                {
                    Coroutine cr = StartCoroutine(DamageOverTimeRoutine(ph));
                    _dotCoroutines[ph] = cr;
                }
                break;
        }
    }

    // -------------------------------------------------------
    // TRIGGER EXIT  (stop DOT when player leaves)
    // -------------------------------------------------------
    private void OnTriggerExit2D(Collider2D other)
    {
        if (mode != DamageMode.DamageOverTime)
        {
            return;
        }

        PlayerHealth ph = other.GetComponent<PlayerHealth>();
        if (ph == null)
        {
            return;
        }

        StopDOT(ph);
    }

    // -------------------------------------------------------
    // TRIGGER STAY  (restart DOT if the player is still inside)
    // -------------------------------------------------------
    private void OnTriggerStay2D(Collider2D other)
    {
        if (mode != DamageMode.DamageOverTime)
        {
            return;
        }

        PlayerHealth ph = other.GetComponent<PlayerHealth>();
        if (ph == null || ph.IsDead)
        {
            return;
        }

        if (!_dotCoroutines.ContainsKey(ph))
        {
            Coroutine cr = StartCoroutine(DamageOverTimeRoutine(ph));
            _dotCoroutines[ph] = cr;
        }
    }

    // -------------------------------------------------------
    // DAMAGE OVER TIME COROUTINE
    // -------------------------------------------------------
    /// <summary>
    /// Repeatedly applies damage to the player at damageInterval seconds.
    /// Stops automatically when the coroutine is stopped (OnDisable / OnTriggerExit)
    /// or when the player dies.
    /// </summary>
    private IEnumerator DamageOverTimeRoutine(PlayerHealth player)
    {
        // First hit could be applied immediately if damageOnEnter is true,
        // otherwise the loop's wait makes it come one interval after entry.
        if (damageOnEnter)
        {
            ApplyDOTTick(player);
        }

        while (player != null && !player.IsDead)
        {
            yield return new WaitForSeconds(damageInterval);

            if (player == null || player.IsDead)
            {
                break;
            }

            ApplyDOTTick(player);
        }

        // Clean up reference if coroutine exits naturally (player died).
        _dotCoroutines.Remove(player);
    }

    private void ApplyDOTTick(PlayerHealth player)
    {
        if (player == null || player.IsDead)
        {
            return;
        }

        PlayEffects(player.transform.position);
        player.TakeDamage(damageAmount, knockbackSource);
    }

    private void StopDOT(PlayerHealth player)
    {
        if (_dotCoroutines.TryGetValue(player, out Coroutine cr))
        {
            if (cr != null)
            {
                StopCoroutine(cr);
            }
            _dotCoroutines.Remove(player);
        }
    }

    // -------------------------------------------------------
    // VFX / SFX
    // -------------------------------------------------------
    private void PlayEffects(Vector3 position)
    {
        if (hitSound != null)
        {
            if (_audioSource != null)
            {
                _audioSource.PlayOneShot(hitSound);
            }
            else
            {
                AudioSource.PlayClipAtPoint(hitSound, position);
            }
        }

        if (hitVFXPrefab != null)
        {
            Instantiate(hitVFXPrefab, position, Quaternion.identity);
        }
    }

    private void OnDisable()
    {
        // Stop all DOT coroutines when this object is disabled.
        foreach (KeyValuePair<PlayerHealth, Coroutine> kvp in _dotCoroutines)
        {
            if (kvp.Value != null)
            {
                StopCoroutine(kvp.Value);
            }
        }
        _dotCoroutines.Clear();
    }
}
