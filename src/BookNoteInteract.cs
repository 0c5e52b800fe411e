/*
 * Opens a note panel and freezes time while the tagged player is inside this object's 2D trigger
 * and presses interactKey. Pressing it again, or pressing Escape, closes the panel and sets the
 * time scale to 1. The trigger callbacks keep _playerInside and the hint in step, and leaving the
 * trigger closes an open note.
 */
using UnityEngine;

public class BookNoteInteract : MonoBehaviour
{
    public string playerTag = "Player";
    public KeyCode interactKey = KeyCode.E;

    public GameObject notePanel;   // панель с записками
    public GameObject hintUI;      // подсказка "[ E ]"

    private bool _playerInside = false;
    private bool _open         = false;

    void Start()
    {
        if (notePanel != null) notePanel.SetActive(false);
        if (hintUI    != null) hintUI.SetActive(false);
    }

    /// <summary>
    /// Update still runs while Time.timeScale is 0, so the close keys are read during the pause.
    /// </summary>
    void Update()
    {
        if (!_playerInside) return;

        if (Input.GetKeyDown(interactKey))
            Toggle();

        // If interactKey has just closed the note, _open is already false, so an Escape press in
        // the same frame is not handled a second time.
        if (_open && Input.GetKeyDown(KeyCode.Escape))
            Close();
    }

    void Toggle()
    {
        if (_open) Close();
        else       Open();
    }

    void Open()
    {
        _open = true;
        if (notePanel != null) notePanel.SetActive(true);
        if (hintUI    != null) hintUI.SetActive(false);
        Time.timeScale = 0f;
    }

    void Close()
    {
        _open = false;
        if (notePanel != null) notePanel.SetActive(false);
        if (hintUI    != null) hintUI.SetActive(true);
        Time.timeScale = 1f;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.CompareTag(playerTag)) return;
        _playerInside = true;
        // The hint stays hidden if the note is already open.
        if (!_open && hintUI != null) hintUI.SetActive(true);
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (!other.CompareTag(playerTag)) return;
        _playerInside = false;
        if (_open) Close();
        if (hintUI != null) hintUI.SetActive(false);
    }
}
