/*
 * Shows the day or night child object to match TimeManager's state. It subscribes on enable and
 * applies the current state at once, unsubscribes on disable, and when switching to day it first
 * moves itself to the night object's position.
 */
using UnityEngine;

public class EnemyDayNightSwap : MonoBehaviour
{
    public GameObject daySprite;
    public GameObject nightSprite;

    void OnEnable()
    {
        // If TimeManager is absent on enable, nothing subscribes and the objects keep their
        // current state.
        if (TimeManager.Instance == null) return;
        TimeManager.Instance.OnTimeSwitched += OnTimeSwitched;
        OnTimeSwitched(TimeManager.Instance.CurrentState);
    }

    void OnDisable()
    {
        if (TimeManager.Instance != null)
            TimeManager.Instance.OnTimeSwitched -= OnTimeSwitched;
    }

    void OnTimeSwitched(TimeManager.TimeState state)
    {
        bool isNight = state == TimeManager.TimeState.Night;
        if(isNight== false)
        {
            transform.position = nightSprite.transform.position;
        }
        daySprite.SetActive(!isNight);
        nightSprite.SetActive(isNight);
    }
}
