/*
 * Moves this object toward a target once per frame, after other updates have run. If no target is
 * set, it looks for the object tagged "Player" and uses that. It eases x and y separately toward
 * the target's position plus the offset, and clamps each axis between optional bound transforms.
 * The object's own z is never changed.
 */
using UnityEngine;

namespace GameCamera
{
    public class CameraFollow : MonoBehaviour
    {
        [Header("Target")]
        public Transform target;
        /// <summary>
        /// Added to the target's position before smoothing; its z has no effect, because the final
        /// position keeps the camera's current z.
        /// </summary>
        public Vector3 offset;

        /// <summary>
        /// Only the y of the ground and ceiling and the x of each wall are read.
        /// </summary>
        [Header("Bounds")]
        public Transform groundLevel;
        public Transform ceilingLevel;
        public Transform leftWall;
        public Transform rightWall;

        [Header("Smoothing")]
        [Tooltip("How quickly the camera follows horizontally (lower = more lag)")]
        public float horizontalSmoothSpeed = 0.05f;

        [Tooltip("How quickly the camera follows vertically")]
        public float verticalSmoothSpeed = 0.15f;

        // Occurs after Update and animation are done, ensuring smooth camera movements no matter what.
        private void LateUpdate()                                 
        {
            // Fetch target if missing
            if (target == null)
            {
                // While no target is set, this search runs on every frame, so a player that
                // appears later is picked up on the first frame it exists.
                var player = UnityEngine.GameObject.FindWithTag("Player");
                if (player != null)
                {
                    target = player.transform;
                }
                else
                {
                    return; // skip this frame
                }
            }

            // Target position with offset
            Vector3 targetPos = target.position + offset;

            // Current camera position
            Vector3 currentPos = transform.position;

            // Separate smoothing per axis
            float smoothX = Mathf.Lerp(currentPos.x, targetPos.x, horizontalSmoothSpeed); //lerp takes in 2 floats (current position and target x-position), and a multiplier to determine how much movement occurs.
            // Lerp with a fixed fraction closes a share of the remaining gap each frame. With
            // current y at 0, a target of 10 and 0.15, the result is 1.5, then 2.775 on the next
            // frame, so movement slows as the camera nears the target.
            float smoothY = Mathf.Lerp(currentPos.y, targetPos.y, verticalSmoothSpeed);

            // Clamp
            smoothX = ClampX(smoothX);
            // Clamping happens after smoothing, so the camera itself stays inside the bounds even
            // while the target goes past them.
            smoothY = ClampY(smoothY);

            // Final position
            transform.position = new Vector3(smoothX, smoothY, currentPos.z);
        }

        /// <summary>
        /// Keeps y between the ground and ceiling heights; an unset bound falls back to -100 below
        /// or 100 above.
        /// </summary>
        float ClampY(float y)
        {
            return Mathf.Clamp(
                y,
                groundLevel != null ? groundLevel.position.y : -100f,
                ceilingLevel != null ? ceilingLevel.position.y : 100f
            );
        }

        /// <summary>
        /// Keeps x between the left and right wall positions, with the same ±100 defaults when a
        /// wall is unset.
        /// </summary>
        float ClampX(float x)
        {
            return Mathf.Clamp(
                x,
                leftWall != null ? leftWall.position.x : -100f,
                rightWall != null ? rightWall.position.x : 100f
            );
        }

        /// <summary>
        /// Draws an editor guide only while the object is selected: a 20-unit line for each bound
        /// that is set, centred on the camera so it stays in view. Ground and ceiling lines are
        /// horizontal; wall lines are vertical.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            float camX = transform.position.x;
            float camY = transform.position.y;
            float camZ = transform.position.z;

            if (groundLevel)
            {
                Gizmos.color = Color.yellow;
                Gizmos.DrawLine(
                    new Vector3(camX - 10f, groundLevel.position.y, camZ),
                    new Vector3(camX + 10f, groundLevel.position.y, camZ)
                );
            }

            if (ceilingLevel)
            {
                Gizmos.color = Color.cyan;
                Gizmos.DrawLine(
                    new Vector3(camX - 10f, ceilingLevel.position.y, camZ),
                    new Vector3(camX + 10f, ceilingLevel.position.y, camZ)
                );
            }

            if (leftWall)
            {
                Gizmos.color = Color.magenta;
                Gizmos.DrawLine(
                    new Vector3(leftWall.position.x, camY - 10f, camZ),
                    new Vector3(leftWall.position.x, camY + 10f, camZ)
                );
            }

            if (rightWall)
            {
                Gizmos.color = Color.blue;
                Gizmos.DrawLine(
                    new Vector3(rightWall.position.x, camY - 10f, camZ),
                    new Vector3(rightWall.position.x, camY + 10f, camZ)
                );
            }
        }
        
    }
}
