/*
 * Draws a wire sphere, a wire cube or a three-axis cross at the object's position in the chosen
 * colour, in both edit mode and play mode.
 */
using UnityEngine;

/// <summary>
/// Attach to any GameObject to draw a wire gizmo at its position.
/// </summary>
[ExecuteAlways]  // draws in Edit mode too, not just Play mode
[AddComponentMenu("Debug/TransformGizmo")]

public class TransformGizmo : MonoBehaviour
{
    public enum GizmoShape { Sphere, Cube, Cross }
    public GizmoShape shape = GizmoShape.Sphere;
    public Color      color = Color.yellow;
    /// <summary>
    /// This is the radius for the sphere but the full edge length for the cube and the cross, so
    /// size 0.2 draws a sphere 0.4 across next to a cube 0.2 across.
    /// </summary>
    [Range(0.05f, 10f)] public float size = 0.2f;

    void OnDrawGizmos()
    {
        Gizmos.color = color;

        switch (shape)
        {
            case GizmoShape.Sphere:
                Gizmos.DrawWireSphere(transform.position, size);
                break;

            case GizmoShape.Cube:
                Gizmos.DrawWireCube(transform.position, Vector3.one * size);
                break;

            case GizmoShape.Cross:
                // Half the length is used so that each axis line is centred on the object; for
                // example, size 0.2 runs from -0.1 to +0.1 along X, Y and Z.
                float h   = size * 0.5f;
                Vector3 p = transform.position;
                Gizmos.DrawLine(p - Vector3.right   * h, p + Vector3.right   * h);
                Gizmos.DrawLine(p - Vector3.up      * h, p + Vector3.up      * h);
                Gizmos.DrawLine(p - Vector3.forward * h, p + Vector3.forward * h);
                break;
        }
    }

}
