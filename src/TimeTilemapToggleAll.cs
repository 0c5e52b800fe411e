using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// Attach to any GameObject that owns a TilemapRenderer (and usually a Collider2D too).
/// It listens to <see cref="TimeManager.OnTimeSwitched"/> and toggles every renderer/collider
/// on the same GameObject that should only exist at night (or only during the day).
///
/// Why one component drives the whole GameObject: if you want a platform to vanish at day
/// you still need BOTH the visual AND the collision to disappear — leaving one of them
/// active is the classic "invisible wall" bug.
///
/// Setup:
///   Platforms_Night: activeWhen = Night
///   Platforms_Day:   activeWhen = Day
///   LoseArea_Day:    activeWhen = Day
/// </summary>
[DisallowMultipleComponent]
public class TimeTilemapToggleAll : MonoBehaviour
{
    public enum ActiveWhen { Day, Night }

    public ActiveWhen activeWhen;

    [Header("Auto (leave empty)")]
    [SerializeField] private TilemapRenderer tilemapRenderer;
    [SerializeField] private Behaviour[] extraBehavioursToToggle;

    private Collider2D[] _colliders;
    private Behaviour[] _renderBehaviours;

    private void Awake()
    {
        if (tilemapRenderer == null) tilemapRenderer = GetComponent<TilemapRenderer>();
        _colliders = GetComponents<Collider2D>();
        _renderBehaviours = extraBehavioursToToggle ?? System.Array.Empty<Behaviour>();
    }

    private void Start()
    {
        if (TimeManager.Instance == null)
        {
            Debug.LogError("[TimeTilemapToggleAll] TimeManager not found.", this);
            enabled = false;
            return;
        }

        Apply(TimeManager.Instance.CurrentState);
        TimeManager.Instance.OnTimeSwitched += Apply;
    }

    private void Apply(TimeManager.TimeState state)
    {
        bool isNight = state == TimeManager.TimeState.Night;
        bool shouldBeActive = activeWhen == ActiveWhen.Night ? isNight : !isNight;

        if (tilemapRenderer != null)
            tilemapRenderer.enabled = shouldBeActive;

        if (_colliders != null)
        {
            foreach (Collider2D col in _colliders)
            {
                if (col != null)
                    col.enabled = shouldBeActive;
            }
        }

        foreach (Behaviour behaviour in _renderBehaviours)
        {
            if (behaviour != null)
                behaviour.enabled = shouldBeActive;
        }
    }

    private void OnDestroy()
    {
        if (TimeManager.Instance != null)
            TimeManager.Instance.OnTimeSwitched -= Apply;
    }
}
