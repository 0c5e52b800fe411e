/*
 * Shows the flower count as "current/max" text and dims the icon when it is empty. Each frame it
 * looks for an inventory until one is found, then subscribes once and updates only on that
 * inventory's change event.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FlowerUI : MonoBehaviour
{
    [Header("Refs")]
    public FlowerInventory inventory;
    public Image flowerIcon;
    public TextMeshProUGUI counterText;

    private bool _subscribed;

    void Update()
    {
        if (!_subscribed)
        {
            if (inventory == null)
                inventory = FindFirstObjectByType<FlowerInventory>();
            if (inventory != null)
            {
                inventory.OnFlowersChanged += UpdateUI;
                _subscribed = true;
                // Refresh right away, since any change event fired before subscribing was missed.
                UpdateUI();
            }
        }
    }

    void UpdateUI()
    {
        if (inventory == null) return;
        counterText.text = $"{inventory.CurrentFlowers}/{inventory.maxFlowers}";
        // Full opacity with at least one flower, 30% alpha at zero.
        flowerIcon.color = inventory.CurrentFlowers > 0 ? Color.white : new Color(1, 1, 1, 0.3f);
    }

    void OnDestroy()
    {
        if (inventory != null)
            inventory.OnFlowersChanged -= UpdateUI;
    }
}
