/*
 * Lists the collider shape choices: box, polygon or physics shape.
 */
namespace Tilemap
{
    public enum ColliderStrategy
    {
        Box,
        Polygon,
        PhysicsShape
    }
}
