/*
 * Lets the player trigger the good ending once by pressing Interact while inside the altar's
 * trigger. Doing so hides the prompt and has BossDialogueUI show the ending.
 */
using UnityEngine;

public class AltarInteract : MonoBehaviour
{
    [Header("References")]
    public BossDialogueUI bossDialogueUI;
    public GameObject altarPrompt;   // "Press E" подсказка

    private bool _playerInRange = false;
    /// <summary>
    /// Set before the ending is shown, so any later press does nothing, even after the player
    /// leaves and re-enters.
    /// </summary>
    private bool _used = false;

    private PlayerInputActions _input;

    private void OnEnable()
    {
        // The input asset is created once and reused across enable cycles; only its Player map is
        // turned on and off.
        if (_input == null) _input = new PlayerInputActions();
        _input.Player.Enable();
    }

    private void OnDisable()
    {
        _input?.Player.Disable();
    }

    private void Update()
    {
        if (_used) return;
        if (!_playerInRange) return;

        if (_input.Player.Interact.WasPressedThisFrame())
        {
            _used = true;

            if (altarPrompt != null)
                altarPrompt.SetActive(false);

            // Показываем Good Ending через BossDialogueUI
            bossDialogueUI?.ShowGoodEnding();
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
            _playerInRange = true;
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
            _playerInRange = false;
    }
}
