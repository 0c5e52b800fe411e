using UnityEngine;

/// <summary>
/// Smooth camera follow for the Hollow Knight-style player.
/// Attach this to the main Camera.
/// </summary>
public class CameraFollow : MonoBehaviour
{
    public Transform target;

    // If no target is assigned, automatically find an object tagged 'Player'.
    public bool findPlayerByTag = true;

    // World-space offset for the camera relative to the target.
    public Vector3 offset = new Vector3(0, 0, -10f);

    // How quickly the camera catches up to the target. Higher = snappier.
    public float followSpeed = 10f;

    // Optional clamp bounds: clamp camera inside this rectangle. Useful for rooms/map bounds.
    public bool useBounds = false;
    public float minX = -100f, maxX = 100f;
    public float minY = -100f, maxY = 100f;

    // Pixel-perfect snapping: snap camera position to the nearest pixel for pixel-art clarity.
    public bool pixelSnap = true;
    // Must match the PPU used when importing sprites.
    public int pixelsPerUnit = 32;

    private Rigidbody2D _rb;
    private Transform _previousTarget;
    // The follow position before pixel snapping, so small steps toward the target still add up.
    private Vector3 _smoothPosition;

    void Start()
    {
        _smoothPosition = transform.position;
        TryAssignTarget();
        UpdateRigidbodyReference();
    }

    void LateUpdate()
    {
        TryAssignTarget();

        if (target == null) return;
        
        if (target != _previousTarget)
        {
            UpdateRigidbodyReference();
            _previousTarget = target;
        }

        // Read the physics position if a Rigidbody is available, otherwise use the transform.
        Vector2 sourcePos = _rb ? _rb.position : (Vector2)target.position;
        Vector3 desiredPos = new Vector3(sourcePos.x, sourcePos.y, 0) + offset;

        // Smooth follow using frame-rate-independent exponential lerp.
        Vector3 newPos;
        if (followSpeed <= 0f)
        {
            newPos = desiredPos;
        }
        else
        {
            newPos = Vector3.Lerp(
                _smoothPosition,
                desiredPos,
                1f - Mathf.Exp(-followSpeed * Time.deltaTime));
        }

        // Optional room bounds clamping.
        if (useBounds)
        {
            newPos.x = Mathf.Clamp(newPos.x, minX, maxX);
            newPos.y = Mathf.Clamp(newPos.y, minY, maxY);
        }
        _smoothPosition = newPos;

        // Pixel-perfect snap: round XY to nearest world-space pixel.
        if (pixelSnap && pixelsPerUnit > 0)
        {
            float unit = 1f / pixelsPerUnit;
            newPos.x = Mathf.Round(newPos.x / unit) * unit;
            newPos.y = Mathf.Round(newPos.y / unit) * unit;
        }

        // Preserve Z so the camera never moves forward/backward.
        transform.position = new Vector3(newPos.x, newPos.y, offset.z);
    }

    private void TryAssignTarget()
    {
        if (target != null)
        {
            return;
        }

        if (!findPlayerByTag)
        {
            return;
        }

        GameObject playerObject = GameObject.FindWithTag("Player");
        if (playerObject != null)
        {
            target = playerObject.transform;
        }
    }

    private void UpdateRigidbodyReference()
    {
        if (target != null)
        {
            _rb = target.GetComponent<Rigidbody2D>();
        }
        else
        {
            _rb = null;
        }
    }
}
