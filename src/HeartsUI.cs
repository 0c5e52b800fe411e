using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Updates a single Image with the sprite for the current player HP.
/// The image's GameObject can be placed on an InventoryPanel Text child's
/// parent, or wherever you want, relative to the Canvas.
/// </summary>
public class HeartsUI : MonoBehaviour
{
    public Image image;

    public Sprite[] hpSprites;

    /// <summary>
    /// Refreshes the image for the given HP value.
    /// </summary>
    public void SetHP(int hp)
    {
        if (image == null)
        {
            // Try to grab the Image component on this GameObject if not set.
            image = GetComponent<Image>();
        }

        hp = Mathf.Clamp(hp, 0, hpSprites.Length - 1);

        image.sprite = hpSprites[hp];
        image.enabled = image.sprite != null;
    }
}
