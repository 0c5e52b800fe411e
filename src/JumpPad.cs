using UnityEngine;

/// <summary>
/// Attach to a GameObject that has a Collider2D configured as a Trigger.
/// When the player enters, the pad launches them upward (or in a custom direction)
/// using Rigidbody2D.AddForce, then plays its "Bounce" Animator state.
/// </summary>
[RequireComponent(typeof(Collider2D))]
[RequireComponent(typeof(Animator))]
public class JumpPad : MonoBehaviour
{
    [Header("Boost")]
    [Tooltip("Vertical force applied to the player on contact.")]
    public float boostForce = 22f;

    [Header("Direction")]
    [Tooltip("Direction the boost is applied in. (0,1) = straight up.\n" +
             "The vector is normalised automatically, then multiplied by boostForce.")]
    public Vector2 boostDirection = Vector2.up;

    [Tooltip("If true, also zero out the player's horizontal velocity on launch\n" +
             "(useful for straight-up pads). Leave false for diagonal pads.")]
    public bool resetHorizontalOnBoost = false;

    [Header("Player Tag")]
    public string playerTag = "Player";

    [Header("Animation")]
    [Tooltip("Animator trigger name to fire on the pad when the player lands on it.")]
    public string bounceTrigger = "Bounce";

    private Animator _animator;

    private void Awake()
    {
        _animator = GetComponent<Animator>();

        // Ensure the collider is a trigger.
        Collider2D col = GetComponent<Collider2D>();
        if (!col.isTrigger)
        {
            col.isTrigger = true;
            Debug.LogWarning($"[JumpPad] Collider on '{gameObject.name}' was not a trigger — set automatically.", this);
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag(playerTag)) return;

        Rigidbody2D rb = other.GetComponent<Rigidbody2D>();
        if (rb == null) return;

        // Only apply boost if the player is falling or stationary,
        // so bouncing up a second time results in a consistent height.
        if (rb.linearVelocity.y > 0.5f) return;

        // Apply boost.
        Vector2 dir = boostDirection.sqrMagnitude > 0f
            ? boostDirection.normalized
            : Vector2.up;

        float newXVelocity = resetHorizontalOnBoost ? 0f : rb.linearVelocity.x;
        rb.linearVelocity = new Vector2(newXVelocity, 0f); // clear downward velocity
        rb.AddForce(dir * boostForce, ForceMode2D.Impulse);

        // Tell PlayerController2D to skip fall-damage on the next ground landing.
        PlayerController2D playerController = other.GetComponent<PlayerController2D>();
        if (playerController != null)
        {
            playerController.FallDamageIgnoreNextLand = true;
        }

        // Play bounce animation on this pad (spring compress → uncompress).
        if (_animator != null)
        {
            _animator.SetTrigger(bounceTrigger);
        }
    }

    private void OnDrawGizmosSelected()
    {
        Vector2 dir = boostDirection.sqrMagnitude > 0f
            ? boostDirection.normalized
            : Vector2.up;

        Gizmos.color = Color.magenta;
        Vector3 origin = transform.position;
        Gizmos.DrawLine(origin, origin + (Vector3)dir * 1.5f);
        Gizmos.DrawWireSphere(origin + (Vector3)dir * 1.5f, 0.1f);
    }
}
