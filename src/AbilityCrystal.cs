/*
 * A pickup that pauses the game and opens a shared choice panel when the player presses Interact
 * inside its trigger, then grants double jump or a speed boost. The crystal hands itself to
 * AbilityCrystalUI before showing the panel, and the panel's buttons call back into
 * ChooseDoubleJump or ChooseSpeedBoost. CloseAndDestroy then hides the panel, sets the time scale
 * back to 1 and removes the crystal.
 */
using UnityEngine;

public class AbilityCrystal : MonoBehaviour
{
    public GameObject abilityUI;

    private bool _playerInRange = false;
    private PlayerInputActions _input;

    void OnEnable()
    {
        // Each crystal creates its own input actions once and reuses them when it is enabled
        // again.
        if (_input == null)
            _input = new PlayerInputActions();
        _input.Player.Enable();
    }

    void OnDisable()
    {
        _input?.Player.Disable();
    }

    void Update()
    {
        if (_playerInRange)
        {
            if (_input.Player.Interact.WasPressedThisFrame())
            {
                // SetCrystal runs before the panel is shown so that its buttons act on this
                // crystal.
                abilityUI.GetComponent<AbilityCrystalUI>().SetCrystal(this);
                abilityUI.SetActive(true);
                Time.timeScale = 0f;
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
            _playerInRange = true;
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
            _playerInRange = false;
    }

    public void ChooseDoubleJump()
    {
        // If no PlayerController2D exists, nothing is granted, but the crystal is still consumed.
        PlayerController2D player = FindFirstObjectByType<PlayerController2D>();
        if (player != null)
            player.hasDoubleJump = true;

        CloseAndDestroy();
    }

    public void ChooseSpeedBoost()
    {
        PlayerController2D player = FindFirstObjectByType<PlayerController2D>();
        if (player != null)
            player.hasSpeedBoost = true;

        CloseAndDestroy();
    }

    void CloseAndDestroy()
    {
        abilityUI.SetActive(false);
        Time.timeScale = 1f;
        // Destroy calls OnDisable, which disables this crystal's action map.
        Destroy(gameObject);
    }
}
