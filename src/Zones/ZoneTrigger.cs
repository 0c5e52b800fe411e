/*
 * Marks a zone's area with a trigger collider. The player entering it hands ZoneManager the zone
 * and this trigger's bounds (and the player's transform, if the manager has none yet); leaving it
 * tells the manager the zone was exited.
 */
using UnityEngine;

namespace Zones
{
    [RequireComponent(typeof(Collider2D))]
    public class ZoneTrigger : MonoBehaviour
    {
        [Tooltip("The zone this area belongs to.")]
        public ZoneData zone;

        [Tooltip("Only GameObjects with this tag enter the zone.")]
        public string playerTag = "Player";

        private Collider2D _col;

        private void Awake()
        {
            _col = GetComponent<Collider2D>();
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (!other.CompareTag(playerTag) || ZoneManager.Instance == null) return;

            if (ZoneManager.Instance.playerTransform == null)
                ZoneManager.Instance.playerTransform = other.transform;

            ZoneManager.Instance.EnterZone(zone, _col.bounds);
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (!other.CompareTag(playerTag) || ZoneManager.Instance == null) return;

            ZoneManager.Instance.ExitZone(zone);
        }
    }
}
