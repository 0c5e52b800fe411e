/*
 * Carries the player between scenes for Portal and MenuSceneLoader. LoadScene fades the optional
 * full-screen image to opaque in unscaled time, loads the scene by its build index, moves the
 * object tagged Player to the SceneEntrance with the given ID and fades back. One instance lives
 * across scene loads, and a call made while a transition runs does nothing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneTransitionManager : MonoBehaviour
{
    public static SceneTransitionManager Instance { get; private set; }

    [Header("Fade")]
    [Tooltip("Optional full-screen Image faded to black during the transition.")]
    public Image fadeImage;
    public float fadeDuration = 0.5f;

    private bool _isTransitioning;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void LoadScene(int sceneIndex, string entranceID)
    {
        if (_isTransitioning) return;
        StartCoroutine(TransitionRoutine(sceneIndex, entranceID));
    }

    private IEnumerator TransitionRoutine(int sceneIndex, string entranceID)
    {
        _isTransitioning = true;

        yield return StartCoroutine(Fade(0f, 1f));

        SceneManager.LoadScene(sceneIndex);
        // The load happens at the end of this frame, so the new scene's objects exist from the next.
        yield return null;

        MovePlayerToEntrance(entranceID);

        yield return StartCoroutine(Fade(1f, 0f));

        _isTransitioning = false;
    }

    private void MovePlayerToEntrance(string entranceID)
    {
        foreach (SceneEntrance entrance in FindObjectsByType<SceneEntrance>(FindObjectsSortMode.None))
        {
            if (entrance.entranceID != entranceID) continue;

            GameObject player = GameObject.FindWithTag("Player");
            if (player != null)
                player.transform.position = entrance.transform.position;
            return;
        }

        Debug.LogWarning($"[SceneTransitionManager] No SceneEntrance with entranceID '{entranceID}' in this scene.");
    }

    private IEnumerator Fade(float from, float to)
    {
        for (float t = 0f; t < fadeDuration; t += Time.unscaledDeltaTime)
        {
            SetAlpha(Mathf.Lerp(from, to, t / fadeDuration));
            yield return null;
        }
        SetAlpha(to);
    }

    private void SetAlpha(float a)
    {
        if (fadeImage == null) return;

        Color c = fadeImage.color;
        c.a = a;
        fadeImage.color = c;
    }
}
