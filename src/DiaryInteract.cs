using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Attach to a GameObject that has a Collider2D set as Trigger.
/// When the player enters, a hint can be shown (optional).
/// Press the open key while in range → opens the diary panel with custom text.
/// </summary>
public class DiaryInteract : MonoBehaviour
{
    // ───────────────────────────────────────────────
    // INSPECTOR FIELDS
    // ───────────────────────────────────────────────
    public string diaryText = "Текст дневника...";

    public string playerTag = "Player";

    public Key openKey = Key.Q;

    public DiaryPanelUI diaryUI;

    public GameObject hintUI;

    // ───────────────────────────────────────────────
    // STATE
    // ───────────────────────────────────────────────
    private bool _playerInRange = false;

    // ───────────────────────────────────────────────
    // UNITY LIFECYCLE
    // ───────────────────────────────────────────────

    private void Start()
    {
        if (diaryUI == null)
        {
            diaryUI = FindFirstObjectByType<DiaryPanelUI>(FindObjectsInactive.Include);
        }

        if (hintUI != null)
        {
            hintUI.SetActive(false);
        }
    }

    // ───────────────────────────────────────────────
    // TRIGGER  /  Collider2D
    // ───────────────────────────────────────────────

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag(playerTag)) return;

        _playerInRange = true;

        if (hintUI != null)
        {
            hintUI.SetActive(true);
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (!other.CompareTag(playerTag)) return;

        _playerInRange = false;

        if (hintUI != null)
        {
            hintUI.SetActive(false);
        }
    }

    // ───────────────────────────────────────────────
    // UPDATE  —  Poll keyboard
    // ───────────────────────────────────────────────

    private void Update()
    {
        if (!_playerInRange) return;
        if (Keyboard.current == null) return;
        if (Keyboard.current[openKey].wasPressedThisFrame)
        {
            if (diaryUI == null)
                diaryUI = FindFirstObjectByType<DiaryPanelUI>(FindObjectsInactive.Include);
            if (diaryUI != null)
                diaryUI.Open(diaryText);
            if (hintUI != null)
                hintUI.SetActive(false);
        }
    }
}
