/*
 * Works like the two-choice ability crystal but has one outcome. Interact inside the trigger
 * registers this crystal with TimeSwapCrystalUI, shows the panel and pauses time. GrantTimeSwap
 * then enables swapping on the TimeManager instance, hides the panel, sets the time scale to 1 and
 * destroys the crystal.
 */
using UnityEngine;

public class TimeSwapCrystal : MonoBehaviour
{
    public GameObject abilityUI;

    private bool _playerInRange = false;
    private PlayerInputActions _input;

    void OnEnable()
    {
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
                abilityUI.GetComponent<TimeSwapCrystalUI>().SetCrystal(this);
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

    public void GrantTimeSwap()
    {
        // Requires TimeManager.Instance to exist; a null instance throws here before the panel is
        // hidden or the time scale is restored.
        TimeManager.Instance.canSwap = true;
        abilityUI.SetActive(false);
        Time.timeScale = 1f;
        Destroy(gameObject);
    }
}
