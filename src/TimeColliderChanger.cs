using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Enables/disables GameObjects based on current Day/Night state.
/// Applied to solid block containers (PlatformsDay/PlatformsNight, WallDay/WallNight, Ground/NightGround).
/// Each object has Collider, Renderer, AudioSource, or any components as needed.
/// 
/// When Day: enables all dayGameObjects, disables all nightGameObjects.
/// When Night: enables all nightGameObjects, disables all dayGameObjects.
/// 
/// Physics2D.SyncTransforms() is called after enable/disable to ensure
/// collider state is immediately recognized by the physics engine.
/// </summary>
public class TimeColliderChanger : MonoBehaviour
{
    [Header("Day GameObjects")]
    public List<GameObject> dayGameObjects = new List<GameObject>();

    [Header("Night GameObjects")]
    public List<GameObject> nightGameObjects = new List<GameObject>();

    [Header("Debug")]
    public bool showDebugLogs = false;

    private TimeManager _timeManager;
    private TimeManager.TimeState _lastSyncedState;
    private bool _initialized;

    private void Start()
    {
        _timeManager = TimeManager.Instance;
        if (_timeManager == null)
        {
            Debug.LogError("[TimeColliderChanger] TimeManager not found!");
            enabled = false;
            return;
        }

        _initialized = true;

        // Sync to current state
        _lastSyncedState = _timeManager.CurrentState;
        SyncState();
        
        // IMPORTANT: Force physics to recognize the current state at startup
        // If player starts inside a collider that should be disabled, this makes them fall
        Physics2D.SyncTransforms();

        // Subscribe to events for immediate response
        _timeManager.OnTimeSwitched += OnTimeSwitch;

        if (showDebugLogs)
            Debug.Log($"[TimeColliderChanger] Started and synced to {_lastSyncedState}. Day={dayGameObjects.Count}, Night={nightGameObjects.Count}");
    }

    private void LateUpdate()
    {
        if (!_initialized) return;

        // Safety net: check if time state changed
        if (_timeManager != null && _timeManager.CurrentState != _lastSyncedState)
        {
            if (showDebugLogs)
                Debug.Log($"[TimeColliderChanger] Auto-sync detected state change: {_lastSyncedState} → {_timeManager.CurrentState}");

            SyncState();
        }
    }

    private void OnTimeSwitch(TimeManager.TimeState state)
    {
        if (showDebugLogs)
            Debug.Log($"[TimeColliderChanger] OnTimeSwitch event fired: {state}");

        SyncState();
    }

    private void SyncState()
    {
        if (_timeManager == null)
        {
            _timeManager = TimeManager.Instance;
            if (_timeManager == null) return;
        }

        TimeManager.TimeState currentState = _timeManager.CurrentState;
        _lastSyncedState = currentState;

        bool isNight = (currentState == TimeManager.TimeState.Night);

        if (showDebugLogs)
        {
            Debug.Log($"[TimeColliderChanger] SyncState: isNight={isNight}");
        }

        // Disable/enable day GameObjects
        foreach (GameObject obj in dayGameObjects)
        {
            if (obj != null)
            {
                bool shouldBeActive = !isNight;
                if (obj.activeSelf != shouldBeActive)
                {
                    obj.SetActive(shouldBeActive);
                    if (showDebugLogs)
                        Debug.Log($"  Day '{obj.name}': SetActive({shouldBeActive})");
                }
            }
        }

        // Disable/enable night GameObjects
        foreach (GameObject obj in nightGameObjects)
        {
            if (obj != null)
            {
                bool shouldBeActive = isNight;
                if (obj.activeSelf != shouldBeActive)
                {
                    obj.SetActive(shouldBeActive);
                    if (showDebugLogs)
                        Debug.Log($"  Night '{obj.name}': SetActive({shouldBeActive})");
                }
            }
        }

        // Critical: immediately sync physics with the collider changes
        Physics2D.SyncTransforms();

        if (showDebugLogs)
            Debug.Log($"[TimeColliderChanger] SyncState complete and physics synced.");
    }

    private void OnDestroy()
    {
        if (_timeManager != null)
            _timeManager.OnTimeSwitched -= OnTimeSwitch;
    }
}
