using UnityEngine;
using TMPro;

/// <summary>
/// Diary popup panel.
/// Panel is hidden on start (SetActive false in Inspector or here).
/// Call Open(string) to show text; Close() to hide.
/// Pauses the game (Time.timeScale = 0) while open — adjust if needed.
/// </summary>
public class DiaryPanelUI : MonoBehaviour
{
    public GameObject panelRoot;          // root GameObject of the diary panel
    public TMP_Text textField;    // TextMeshPro element for diary text

    private void Awake()
    {
        if (panelRoot == null)
        {
            panelRoot = gameObject;
        }

        panelRoot.SetActive(false);
    }

    public void Open(string text)
    {
        if (textField != null)
        {
            textField.text = text;
        }

        panelRoot.SetActive(true);
        Time.timeScale = 0f;   // pause game while reading
    }

    public void Close()
    {
        panelRoot.SetActive(false);
        Time.timeScale = 1f;   // resume game
    }
}
