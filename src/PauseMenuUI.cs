using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Attach to a persistent pause panel GameObject in your Level scene.
/// The panel should have CanvasGroup / Canvas disabled by default (SetActive(false)).
/// Pressing Escape toggles the pause state, or wire the Resume button to Resume().
/// </summary>
public class PauseMenuUI : MonoBehaviour
{
    [Header("UI References")]
    [SerializeField] private GameObject pausePanel;     // the whole overlay panel

    [Header("Scene Names")]
    [SerializeField] private string mainMenuSceneName = "MainMenu";

    private bool isPaused = false;

    private void Awake()
    {
        // Make sure the panel is off at the start of a level.
        if (pausePanel != null)
        {
            pausePanel.SetActive(false);
        }
    }

    private void Update()
    {
        // Escape toggles pause — also works with the Resume button if you prefer.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            TogglePause();
        }
    }

    // ── Button callbacks (wire these in the Inspector) ──────────────────────

    /// <summary>Called by the Resume button.</summary>
    public void Resume()
    {
        SetPaused(false);
    }

    /// <summary>Called by the Quit to Menu button.</summary>
    public void QuitToMainMenu()
    {
        SetPaused(false); // always unpause before leaving
        SceneManager.LoadScene(mainMenuSceneName);
    }

    /// <summary>Called by the Quit to Desktop button.</summary>
    public void QuitToDesktop()
    {
        Application.Quit();
    }

    // ── Internal ─────────────────────────────────────────────────────────────

    public void TogglePause()
    {
        SetPaused(!isPaused);
    }

    private void SetPaused(bool paused)
    {
        isPaused = paused;

        // Time.timeScale = 0 freezes everything that uses physics / Time.deltaTime.
        Time.timeScale = paused ? 0f : 1f;

        if (pausePanel != null)
        {
            pausePanel.SetActive(paused);
        }
    }

    // Safety: resume time if this object is destroyed while paused.
    private void OnDestroy()
    {
        Time.timeScale = 1f;
    }
}
