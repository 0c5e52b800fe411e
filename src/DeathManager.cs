/*
 * Runs the player's death sequence: it fades a full-screen image in, waits, then either moves the
 * player to the current checkpoint and fades back out, or reloads the active scene when there is
 * no checkpoint. Waiting and fading use unscaled time, so they still run if the time scale was
 * changed elsewhere. Restart instead clears the checkpoints and reloads the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

public class DeathManager : MonoBehaviour
{
    [Header("UI")]
    public GameObject deathUI;
    public Image fadeImage;

    [Header("Respawn")]
    [Tooltip("Delay after the death fade before the player is respawned or the scene restarts.")]
    public float respawnDelay = 1.2f;
    public float fadeDuration = 0.7f;

    private bool _isDying;
    private bool _restarting;

    void Awake()
    {
        if (deathUI != null) deathUI.SetActive(false);
        if (fadeImage != null) SetAlpha(0f);
    }

    public void Die()
    {
        // Further calls are ignored until RespawnAtCheckpoint clears the flag at the end of its
        // fade.
        if (_isDying) return;
        _isDying = true;

        StartCoroutine(DieRoutine());
    }

    IEnumerator DieRoutine()
    {
        Time.timeScale = 1f;

        if (deathUI != null) deathUI.SetActive(true);

        yield return StartCoroutine(Fade(0f, 1f, fadeDuration));

        // Sets the end value exactly, which also covers a zero fadeDuration, where the Fade loop
        // never runs.
        SetAlpha(1f);

        yield return new WaitForSecondsRealtime(respawnDelay);

        if (CheckpointManager.Instance != null && CheckpointManager.Instance.HasCheckpoint)
        {
            yield return StartCoroutine(RespawnAtCheckpoint(CheckpointManager.Instance));
        }
        else
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }
    }

    IEnumerator RespawnAtCheckpoint(CheckpointManager checkpointManager)
    {
        // If no PlayerHealth is found, the screen still fades back and nothing is moved.
        PlayerHealth player = FindFirstObjectByType<PlayerHealth>();
        if (player != null)
        {
            player.transform.position = checkpointManager.RespawnPosition;
            player.Respawn();
        }

        if (deathUI != null) deathUI.SetActive(false);

        yield return StartCoroutine(Fade(1f, 0f, fadeDuration));

        SetAlpha(0f);
        _isDying = false;
    }

    public void Restart()
    {
        if (_restarting) return;
        _restarting = true;

        Time.timeScale = 1f;

        // When restarting the whole level, also clear checkpoints
        CheckpointManager.Instance?.ResetCheckpoints();

        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    IEnumerator Fade(float from, float to, float duration)
    {
        float t = 0f;
        while (t < duration)
        {
            t += Time.unscaledDeltaTime;
            // Clamping keeps the last frame from overshooting: with a 0.7 s fade and t reaching
            // 0.72, alpha stops at the target value.
            SetAlpha(Mathf.Lerp(from, to, Mathf.Clamp01(t / duration)));
            yield return null;
        }
    }

    void SetAlpha(float a)
    {
        if (fadeImage == null) return;

        Color c = fadeImage.color;
        c.a = a;
        fadeImage.color = c;
    }
}
