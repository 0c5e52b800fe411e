/*
 * Moves a tagged player from whichever end of a ladder is nearer to the other end, either in one
 * step or along a timed curve. Trigger callbacks record the player standing in the ladder's
 * collider, and Update starts a traversal when the Interact action is pressed that frame. During a
 * smooth traversal the player's rigidbody is made kinematic and its controller is disabled, and
 * both are restored when the tween ends. A static flag shared by every ladder blocks new
 * traversals while any tween runs.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Attach to a ladder GameObject and configure two world points (pointA and pointB).
/// When traversal is requested the player is moved to the opposite end.
/// Supports Instant teleport or a smooth animation-curve tween.
/// </summary>
public class LadderTraversal : MonoBehaviour
{
    public enum TraversalMode { Instant, Smooth }

    [Header("Points")]
    [Tooltip("One end of the ladder (e.g. bottom / entrance).")]
    public Transform pointA;

    [Tooltip("Other end of the ladder (e.g. top / exit).")]
    public Transform pointB;

    [Header("Mode")]
    [Tooltip("Instant: teleport. Smooth: lerp over time.")]
    public TraversalMode traversalMode = TraversalMode.Smooth;

    [Tooltip("Duration of the smooth tween in seconds. Ignored in Instant mode.")]
    [Range(0.1f, 5f)]
    public float travelTime = 0.8f;

    [Tooltip("Curve controlling movement speed over the tween duration.\nDefault: ease-in-out (0→1→0 speed). Flat line at 1 = linear.")]
    public AnimationCurve travelCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    [Header("Player Tag")]
    [Tooltip("Only GameObjects with this tag can use the ladder.")]
    public string playerTag = "Player";

    [Header("Offsets")]
    [Tooltip("Vertical offset added to the destination so the player lands\nslightly above the point rather than inside it.")]
    public float landingOffset = 0.1f;

    /// <summary>True while a ladder tween is in progress. Use this to lock out other interactions.</summary>
    public static bool IsTraversing { get; private set; }

    /// <summary>
    /// Handle of the running tween, cleared when it finishes or the component is disabled.
    /// </summary>
    private Coroutine _activeTraversal;
    /// <summary>
    /// Only one player is tracked, and any tagged collider leaving clears it.
    /// </summary>
    private GameObject _playerInRange;
    private PlayerInputActions _input;

    private void OnEnable()
    {
        // The input wrapper is built once and reused across enable and disable cycles.
        if (_input == null)
            _input = new PlayerInputActions();
        _input.Player.Enable();
    }

    private void OnDisable()
    {
        _input?.Player.Disable();

        // A tween cut short by a disable, destroy or scene load would leave every ladder locked
        if (_activeTraversal != null)
        {
            IsTraversing = false;
            _activeTraversal = null;
        }
    }

    private void Update()
    {
        if (_playerInRange != null && _input.Player.Interact.WasPressedThisFrame())
            TryTraverse(_playerInRange);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag(playerTag))
            _playerInRange = other.gameObject;
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag(playerTag))
            _playerInRange = null;
    }

    // -------------------------------------------------------------------------
    // Traversal request
    // -------------------------------------------------------------------------

    public void TryTraverse(GameObject player)
    {
        if (IsTraversing)
            return; // Already mid-ladder — ignore retrigger

        if (pointA == null || pointB == null)
        {
            Debug.LogWarning($"[LadderTraversal] '{name}' is missing pointA or pointB.", this);
            return;
        }

        if (!player.CompareTag(playerTag))
            return;

        float distA = Vector2.Distance(player.transform.position, pointA.position);
        float distB = Vector2.Distance(player.transform.position, pointB.position);

        // The player goes to the farther end: standing 0.5 from A and 4 from B sends them to B,
        // and on a tie they also go to B.
        Vector3 destination = distA <= distB ? pointB.position : pointA.position;
        // Raises the landing spot, so B at y=5 with an offset of 0.1 gives y=5.1.
        destination.y += landingOffset;

        if (traversalMode == TraversalMode.Instant)
        {
            // Completes within this call, so IsTraversing is not set.
            TeleportPlayer(player, destination);
        }
        else
        {
            _activeTraversal = StartCoroutine(TweenPlayer(player, destination));
        }
    }

    // -------------------------------------------------------------------------
    // Movement
    // -------------------------------------------------------------------------

    private static void TeleportPlayer(GameObject player, Vector3 destination)
    {
        Rigidbody2D rb = player.GetComponent<Rigidbody2D>();
        RigidbodyType2D originalType = RigidbodyType2D.Dynamic;

        if (rb != null)
        {
            originalType = rb.bodyType;
            // Kinematic with zero velocity so the body carries no momentum across the position
            // change; the original type is restored right after.
            rb.bodyType = RigidbodyType2D.Kinematic;
            rb.linearVelocity = Vector2.zero;
        }

        player.transform.position = destination;

        if (rb != null)
            rb.bodyType = originalType;
    }

    private IEnumerator TweenPlayer(GameObject player, Vector3 destination)
    {
        IsTraversing = true;

        Rigidbody2D rb = player.GetComponent<Rigidbody2D>();
        RigidbodyType2D originalType = RigidbodyType2D.Dynamic;

        if (rb != null)
        {
            originalType = rb.bodyType;
            // Kept kinematic for the whole tween so gravity and collisions don't pull the player
            // off the lerp path.
            rb.bodyType = RigidbodyType2D.Kinematic;
            rb.linearVelocity = Vector2.zero;
        }

        // Disable the player controller so no movement code fights the tween
        PlayerController2D controller = player.GetComponent<PlayerController2D>();
        if (controller != null) controller.enabled = false;

        // The start point is captured once, and each frame lerps from it rather than from the
        // current position.
        Vector3 origin = player.transform.position;
        float elapsed = 0f;

        while (elapsed < travelTime)
        {
            elapsed += Time.deltaTime;
            // Clamping keeps t at 1 on the last frame when elapsed overshoots travelTime; with
            // travelTime 0.8 and elapsed 0.82, t is 1.
            float t = Mathf.Clamp01(elapsed / travelTime);
            // The curve maps normalized time to the fraction of the distance covered; the default
            // eases in and out between 0 and 1.
            float curvedT = travelCurve.Evaluate(t);

            player.transform.position = Vector3.Lerp(origin, destination, curvedT);
            yield return null;
        }

        // Snaps exactly onto the destination in case the curve's last value isn't exactly 1.
        player.transform.position = destination;

        if (rb != null)
        {
            rb.bodyType = originalType;
            // Velocity is zeroed again so the restored body starts at rest at the top or bottom.
            rb.linearVelocity = Vector2.zero;
        }

        if (controller != null) controller.enabled = true;

        IsTraversing = false;
        _activeTraversal = null;
    }

    // -------------------------------------------------------------------------
    // Gizmos — visible in Scene View for easy placement
    // -------------------------------------------------------------------------

    private void OnDrawGizmosSelected()
    {
        if (pointA == null || pointB == null)
            return;

        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(pointA.position, 0.15f);
        Gizmos.DrawSphere(pointB.position, 0.15f);
        Gizmos.DrawLine(pointA.position, pointB.position);

        // Show landing offset preview
        Gizmos.color = Color.green;
        // Green spheres mark where the player actually lands at each end.
        Gizmos.DrawSphere(pointA.position + Vector3.up * landingOffset, 0.1f);
        Gizmos.DrawSphere(pointB.position + Vector3.up * landingOffset, 0.1f);
    }
}
