using UnityEngine;

/// <summary>
/// Attach to the Flower sprite GameObject in the world.
/// On player contact: awards one flower and destroys self if the inventory has room.
/// </summary>
public class FlowerPickup : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag("Player")) return;

        FlowerInventory inventory = other.GetComponent<FlowerInventory>();
        if (inventory == null)
            inventory = other.GetComponentInParent<FlowerInventory>();

        if (inventory != null)
        {
            bool added = inventory.TryPickup();
            if (added)
            {
                Destroy(gameObject); // Remove flower from world
            }
        }
    }
}
