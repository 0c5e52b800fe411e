/*
 * Smoothly moves the camera in X and Y toward a target while keeping its starting Z. If no target
 * is assigned, it finds one by the Player tag.
 */
using UnityEngine;

public class StableCameraFollow2D : MonoBehaviour
{
    public Transform target;
    public Vector2 offsetXY = Vector2.zero;
    public float smoothTime = 0.12f; // чем больше, тем плавнее (0.08-0.18 норм)

    private Vector2 _vel;
    private Rigidbody2D _rb;
    private float _z;

    void Awake()
    {
        // Captured once so the camera keeps its original depth, because the smoothing below works
        // only in 2D.
        _z = transform.position.z;
    }

    void Start()
    {
        if (target == null)
        {
            var p = GameObject.FindWithTag("Player");
            if (p != null) target = p.transform;
        }

        if (target != null)
            _rb = target.GetComponentInParent<Rigidbody2D>();
    }

    void LateUpdate()
    {
        if (target == null) return;

        // The Rigidbody2D position is preferred over the transform; that body is looked up once in
        // Start, on the target or one of its parents.
        Vector2 targetPos2 = (_rb ? _rb.position : (Vector2)target.position) + offsetXY;

        // Сглаживание даже если цель многократно двигает позицию (например, ремоунт Input)
        Vector2 camPos2 = Vector2.SmoothDamp(transform.position, targetPos2, ref _vel, smoothTime);

        transform.position = new Vector3(camPos2.x, camPos2.y, _z);
    }
}
