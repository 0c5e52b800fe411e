using System.Collections;
using UnityEngine;

/// <summary>
/// Simple world object script for a one-way platform setup:
/// - Parent root: has Tilemap + TilemapCollider2D + PlatformEffector2D + this script
///
/// Place this on the PARENT (opaque) GameObject.
/// </summary>
[RequireComponent(typeof(Collider2D))]
[RequireComponent(typeof(PlatformEffector2D))]
public class OneWayPlatform : MonoBehaviour
{
    [Tooltip("How long (seconds) to disable collision when the player drops through.")]
    public float passThroughDuration = 0.4f;

    public float Arc = 45f;

    private PlatformEffector2D _effector;
    private Collider2D _col;
    private bool _passingThrough;

    // Read-only access if you need it in other scripts.
    public Collider2D Collider => _col;

    private void Awake()
    {
        _col = GetComponent<Collider2D>(); // Tilemap Collider 2D
        _effector = GetComponent<PlatformEffector2D>();

        // Force consistent setup in code in case prefab was modified.
        _col.usedByEffector = true;
        _effector.useOneWay = true;
        _effector.surfaceArc = Arc;
    }

    /// <summary>
    /// Temporarily lets the player fall through the platform.
    /// </summary>
    public void PassThrough()
    {
        if (!_passingThrough)
        {
            StartCoroutine(DisableCollision());
        }
    }

    private IEnumerator DisableCollision()
    {
        _passingThrough = true;

        // Turn off the collider so the player falls through briefly.
        _col.enabled = false;

        yield return new WaitForSeconds(passThroughDuration);

        // Restore the collider.
        _col.enabled = true;
        _passingThrough = false;
    }
}
