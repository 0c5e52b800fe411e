/*
 * Shows player health as one of several sprites on an Image. Update keeps looking for a
 * PlayerHealth until one exists, then subscribes UpdateUI to OnHealthChanged once and draws right
 * away, and OnDestroy removes the handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthUI : MonoBehaviour
{
    [Header("Refs")]
    public PlayerHealth playerHealth;
    public Image healthBarImage;

    [Header("Health Sprites (index 0 = full, index 4 = lowest)")]
    public Sprite[] healthSprites;

    /// <summary>
    /// Stops the search and the subscription from repeating after the first success.
    /// </summary>
    private bool _subscribed = false;

    void Update()
    {
        if (!_subscribed)
        {
            if (playerHealth == null)
                playerHealth = FindFirstObjectByType<PlayerHealth>();
            if (playerHealth != null)
            {
                playerHealth.OnHealthChanged += UpdateUI;
                _subscribed = true;
                UpdateUI();
            }
        }
    }

    void UpdateUI()
    {
        if (playerHealth == null) return;

        float pct = playerHealth.CurrentHealth / playerHealth.maxHealth;
        // The index grows as health falls. With five sprites, a ratio of 0.5 gives floor(2.5) = 2;
        // a ratio of 1 gives 0; a ratio of 0 gives 5, which is clamped to 4.
        int spriteIndex = Mathf.Clamp(Mathf.FloorToInt((1f - pct) * healthSprites.Length), 0, healthSprites.Length - 1);
        healthBarImage.sprite = healthSprites[spriteIndex];
    }

    void OnDestroy()
    {
        if (playerHealth != null)
            playerHealth.OnHealthChanged -= UpdateUI;
    }
}
