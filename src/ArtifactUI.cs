/*
 * Swaps the artifact icon between the day and night sprites whenever TimeManager switches time.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArtifactUI : MonoBehaviour
{
    [Header("Sprites")]
    public Sprite daySprite;
    public Sprite nightSprite;

    [Header("UI")]
    public Image artifactImage;

    private bool _subscribed;

    /// <summary>
    /// Polling in Update lets this work whether it starts before or after TimeManager exists, and
    /// the current state is applied as soon as it subscribes. OnDisable clears the flag, so
    /// re-enabling subscribes again.
    /// </summary>
    private void Update()
    {
        // Subscribe once TimeManager.Instance becomes available
        if (!_subscribed && TimeManager.Instance != null)
        {
            TimeManager.Instance.OnTimeSwitched += OnTimeSwitched;
            _subscribed = true;
            UpdateSprite(TimeManager.Instance.CurrentState);
        }
    }

    private void OnDisable()
    {
        if (_subscribed && TimeManager.Instance != null)
        {
            TimeManager.Instance.OnTimeSwitched -= OnTimeSwitched;
            _subscribed = false;
        }
    }

    private void OnTimeSwitched(TimeManager.TimeState state)
    {
        UpdateSprite(state);
    }

    private void UpdateSprite(TimeManager.TimeState state)
    {
        if (artifactImage == null) return;
        // Any state other than Day shows the night sprite.
        artifactImage.sprite = (state == TimeManager.TimeState.Day) ? daySprite : nightSprite;
    }
}
