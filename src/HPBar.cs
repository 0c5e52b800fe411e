/*
 * Shrinks a health-bar fill from the right to match the player's health ratio. It redraws on every
 * health-change event and once at start.
 */
using UnityEngine;

public class HPBar : MonoBehaviour
{
    [Header("References")]
    [Tooltip("Объект Image внутри HPBarMask")]
    public RectTransform fillImage;
    [Tooltip("Ссылка на PlayerHealth")]
    public PlayerHealth playerHealth;

    [Header("Settings")]
    [Tooltip("Ширина полоски когда HP = 100% (в пикселях)")]
    public float maxWidth = 230f;

    private void Start()
    {
        if (playerHealth == null)
            playerHealth = FindFirstObjectByType<PlayerHealth>();

        if (playerHealth != null)
            playerHealth.OnHealthChanged += UpdateBar;

        UpdateBar();
    }

    private void OnDestroy()
    {
        if (playerHealth != null)
            playerHealth.OnHealthChanged -= UpdateBar;
    }

    private void UpdateBar()
    {
        if (playerHealth == null || fillImage == null) return;

        // Clamped so that health above the maximum or below zero never pushes the bar past full or
        // empty.
        float normalized = Mathf.Clamp01(playerHealth.CurrentHealth / playerHealth.maxHealth);

        Vector2 offsetMax = fillImage.offsetMax;
        // For example, with maxWidth 230 and 60 of 100 HP the ratio is 0.6, so the right edge
        // moves in by 230 × 0.4 = 92 pixels.
        offsetMax.x = -maxWidth * (1f - normalized);
        fillImage.offsetMax = offsetMax;
    }
}
