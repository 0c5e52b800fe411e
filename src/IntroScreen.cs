/*
 * Types out the intro story one character at a time, then shows the prompt and tip texts and lets
 * Space load the game scene. Start hides the prompts and starts the typing coroutine. Update waits
 * for _canPress, which only the coroutine sets, at its end.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using System.Collections;

public class IntroScreen : MonoBehaviour
{
    [Header("UI")]
    public TextMeshProUGUI storyText;
    public TextMeshProUGUI pressSpaceText;
    public TextMeshProUGUI tipText;

    [Header("Settings")]
    public string gameSceneName = "Level";
    public float typeSpeed = 0.05f;

    private readonly string _story =
        "Where am I?\n\n" +
        "This place feels wrong.\n\n" +
        "I found something strange on the ground.\n\n" +
        "I don't know what it is... but I'm taking it with me.\n\n" +
        "Maybe I can find a use for it.";

    private bool _canPress = false;

    void Start()
    {
        if (pressSpaceText != null) pressSpaceText.gameObject.SetActive(false);
        if (tipText != null) tipText.gameObject.SetActive(false);
        StartCoroutine(TypeText());
    }

    void Update()
    {
        if (_canPress && Input.GetKeyDown(KeyCode.Space))
            SceneManager.LoadScene(gameSceneName);
    }

    IEnumerator TypeText()
    {
        storyText.text = "";
        foreach (char c in _story)
        {
            storyText.text += c;
            // Each character waits typeSpeed seconds of scaled time, so a 100-character text at
            // 0.05 takes about 5 seconds, and typing stalls if the time scale is zero.
            yield return new WaitForSeconds(typeSpeed);
        }
        // A half-second pause after the last character, before the prompts appear and Space is
        // accepted.
        yield return new WaitForSeconds(0.5f);
        if (pressSpaceText != null) pressSpaceText.gameObject.SetActive(true);
        if (tipText != null) tipText.gameObject.SetActive(true);
        _canPress = true;
    }
}
