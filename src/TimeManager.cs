/*
 * Owns the world's day/night state. Once the time swap crystal grants canSwap, a TimeSwap press
 * starts a transition: every frame for transitionDuration seconds OnTransitionProgress reports how
 * far toward night the world is (0 day, 1 night), then CurrentState flips and OnTimeSwitched fires
 * once. Presses during a transition are ignored.
 */
using System;
using System.Collections;
using UnityEngine;

public class TimeManager : MonoBehaviour
{
    public enum TimeState { Day, Night }

    public static TimeManager Instance { get; private set; }

    [Header("Swap")]
    [Tooltip("Set by the time swap crystal; until then TimeSwap does nothing.")]
    public bool canSwap = false;

    [Tooltip("Seconds a day/night transition takes.")]
    public float transitionDuration = 1f;

    public TimeState CurrentState { get; private set; } = TimeState.Day;

    public event Action<TimeState> OnTimeSwitched;
    public event Action<float> OnTransitionProgress;

    private PlayerInputActions _input;
    private bool _isTransitioning;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    private void OnEnable()
    {
        if (_input == null)
            _input = new PlayerInputActions();
        _input.Player.Enable();
    }

    private void OnDisable()
    {
        _input?.Player.Disable();
    }

    private void Update()
    {
        if (canSwap && !_isTransitioning && _input.Player.TimeSwap.WasPressedThisFrame())
            StartCoroutine(TransitionRoutine());
    }

    private IEnumerator TransitionRoutine()
    {
        _isTransitioning = true;
        TimeState target = CurrentState == TimeState.Day ? TimeState.Night : TimeState.Day;
        float from = CurrentState == TimeState.Night ? 1f : 0f;
        float elapsed = 0f;

        while (elapsed < transitionDuration)
        {
            elapsed += Time.deltaTime;
            OnTransitionProgress?.Invoke(Mathf.Lerp(from, 1f - from, elapsed / transitionDuration));
            yield return null;
        }

        CurrentState = target;
        _isTransitioning = false;
        OnTimeSwitched?.Invoke(CurrentState);
    }
}
