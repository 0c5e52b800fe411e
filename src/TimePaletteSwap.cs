/*
 * Drives a per-object palette-swap material from the global day/night clock, and switches day-only
 * and night-only components and renderers to match. Start checks for a TimeManager, a
 * SpriteRenderer or TilemapRenderer, and both palettes. It then clones the renderer's material,
 * fills in the palette, mode and optional night-sprite settings, applies the current state, and
 * only then subscribes to TimeManager. During a transition the shader's _IsNight value follows the
 * progress fraction; when the switch completes, it is set to exactly 0 or 1 and the enable lists
 * are applied. OnDestroy unsubscribes and frees the cloned material.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Time/Time Palette Swap")]
public class TimePaletteSwap : MonoBehaviour
{
    [Tooltip("Day colour palette — must be a horizontal 1px-tall texture (N wide × 1 tall), Point filtered, no mipmaps, no compression.")]
    public Texture2D dayPalette;

    [Tooltip("Night colour palette — same size and import settings as Day palette.")]
    public Texture2D nightPalette;

    [Tooltip("Optional night sprite. When assigned the renderer blends to this sprite during transition.")]
    public Sprite nightSprite;

    /// <summary>
    /// SetupMaterial writes the integer value of this enum to _TransitionMode (Blend 0, NoisySplitH
    /// 1, NoisySplitV 2), so reordering the entries changes what the material receives.
    /// </summary>
    public enum TransitionMode { Blend, NoisySplitH, NoisySplitV }
    public TransitionMode transitionMode = TransitionMode.Blend;

    [Tooltip("Pixel cell size for noisy-split modes. Powers of 2 (4, 8, 16) look best.")]
    [Range(1f, 32f)]
    public float noiseScale = 4f;

    [Tooltip("Enabled during Day only.")]
    public List<Behaviour> dayList = new List<Behaviour>();

    [Tooltip("Enabled during Night only.")]
    public List<Behaviour> nightList = new List<Behaviour>();

    [Tooltip("SpriteRenderers (or any Renderer) that are visible during Day only.")]
    public List<Renderer> dayRendererList = new List<Renderer>();

    [Tooltip("SpriteRenderers (or any Renderer) that are visible during Night only.")]
    public List<Renderer> nightRendererList = new List<Renderer>();

    /// <summary>
    /// Property IDs are resolved once per type, so the SetFloat calls made on every transition step
    /// avoid string lookups.
    /// </summary>
    static readonly int PID_DayPalette    = Shader.PropertyToID("_DayPalette");
    static readonly int PID_NightPalette  = Shader.PropertyToID("_NightPalette");
    static readonly int PID_PaletteSize   = Shader.PropertyToID("_PaletteSize");
    static readonly int PID_IsNight       = Shader.PropertyToID("_IsNight");
    static readonly int PID_TransitionMode = Shader.PropertyToID("_TransitionMode");
    static readonly int PID_NoiseScale    = Shader.PropertyToID("_NoiseScale");
    static readonly int PID_NightTex      = Shader.PropertyToID("_NightTex");

    const string KEYWORD_SPRITE_SWAP = "_SPRITE_SWAP";

    Material _runtimeMaterial;
    Renderer _renderer;
    SpriteRenderer _spriteRenderer;
    bool _isTilemap;
    /// <summary>
    /// Set only at the end of a successful Start. The event handlers and OnValidate do nothing
    /// until then, and it stays false if any validation fails.
    /// </summary>
    bool _initialized;

    void Start()
    {
        if (!ValidateDependencies()) return;

        // Each instance gets its own material copy so tilemaps don't bleed settings.
        _runtimeMaterial = new Material(_renderer.sharedMaterial);
        _renderer.material = _runtimeMaterial;

        SetupMaterial();

        // Applying the current state right away means an object created mid-game starts with the
        // right palette and enable state, instead of waiting for the next switch.
        bool isNight = TimeManager.Instance.CurrentState == TimeManager.TimeState.Night;
        _runtimeMaterial.SetFloat(PID_IsNight, isNight ? 1f : 0f);
        ApplyBehaviourToggles(isNight);

        _initialized = true;

        // Subscribing last means no event can reach the handlers before the material exists.
        // OnDestroy removes both handlers.
        TimeManager.Instance.OnTimeSwitched     += OnTimeSwitched;
        TimeManager.Instance.OnTransitionProgress += OnTransitionProgress;
    }

    void OnDestroy()
    {
        if (TimeManager.Instance != null)
        {
            TimeManager.Instance.OnTimeSwitched      -= OnTimeSwitched;
            TimeManager.Instance.OnTransitionProgress -= OnTransitionProgress;
        }
        // The clone made in Start belongs to this component and is not freed along with the
        // renderer, so it is destroyed here.
        if (_runtimeMaterial != null)
            Destroy(_runtimeMaterial);
    }

    /// <summary>
    /// Finds the renderer and checks the palettes. Any failure logs an error, disables this
    /// component and returns false, so Start stops before it creates a material or subscribes. A
    /// SpriteRenderer wins over a TilemapRenderer when both are present.
    /// </summary>
    bool ValidateDependencies()
    {
        if (TimeManager.Instance == null) { Debug.LogError("[TimePaletteSwap] TimeManager not found.", this); enabled = false; return false; }

        _spriteRenderer = GetComponent<SpriteRenderer>();
        if (_spriteRenderer != null)
        {
            _renderer   = _spriteRenderer;
            _isTilemap  = false;
        }
        else
        {
            var tr = GetComponent<UnityEngine.Tilemaps.TilemapRenderer>();
            if (tr != null) { _renderer = tr; _isTilemap = true; }
            else { Debug.LogError($"[TimePaletteSwap] No SpriteRenderer or TilemapRenderer on '{gameObject.name}'.", this); enabled = false; return false; }
        }

        if (dayPalette == null)   { Debug.LogError($"[TimePaletteSwap] Day palette missing on '{gameObject.name}'.", this);   enabled = false; return false; }
        if (nightPalette == null) { Debug.LogError($"[TimePaletteSwap] Night palette missing on '{gameObject.name}'.", this); enabled = false; return false; }

        // This is only a warning, so setup continues. Only the day palette's shape is checked.
        if (dayPalette.height > dayPalette.width)
            Debug.LogWarning($"[TimePaletteSwap] Day palette on '{gameObject.name}' appears to be taller than it is wide. Palettes must be horizontal (N×1). Colours may not match.", this);

        return true;
    }

    void SetupMaterial()
    {
        _runtimeMaterial.SetTexture(PID_DayPalette,   dayPalette);
        _runtimeMaterial.SetTexture(PID_NightPalette, nightPalette);
        // The palette size comes from the day palette's width alone; for example, a 16×1 texture
        // gives 16. The night palette's width is not read.
        _runtimeMaterial.SetFloat(PID_PaletteSize,    dayPalette.width);
        _runtimeMaterial.SetInt(PID_TransitionMode,   (int)transitionMode);
        _runtimeMaterial.SetFloat(PID_NoiseScale,     noiseScale);

        // Sprite swap needs both a night sprite and a SpriteRenderer. On a tilemap the keyword is
        // turned off, and any night sprite that is set is ignored with a warning.
        bool useSpriteSwap = nightSprite != null && !_isTilemap;
        if (useSpriteSwap)
        {
            _runtimeMaterial.SetTexture(PID_NightTex, nightSprite.texture);
            _runtimeMaterial.EnableKeyword(KEYWORD_SPRITE_SWAP);
        }
        else
        {
            _runtimeMaterial.DisableKeyword(KEYWORD_SPRITE_SWAP);
            if (_isTilemap && nightSprite != null)
                Debug.LogWarning($"[TimePaletteSwap] Sprite swap is not supported on TilemapRenderer ('{gameObject.name}').", this);
        }
    }

    /// <summary>
    /// Night lists are applied first and day lists second, so an entry in both ends up as the day
    /// list sets it: at night it is enabled and then disabled. Unity's null check skips empty or
    /// destroyed entries.
    /// </summary>
    void ApplyBehaviourToggles(bool isNight)
    {
        foreach (var b in nightList)             if (b) b.enabled = isNight;
        foreach (var b in dayList)               if (b) b.enabled = !isNight;
        foreach (var r in nightRendererList)     if (r) r.enabled = isNight;
        foreach (var r in dayRendererList)       if (r) r.enabled = !isNight;
    }

    void OnTimeSwitched(TimeManager.TimeState state)
    {
        if (!_initialized) return;
        bool isNight = state == TimeManager.TimeState.Night;
        _runtimeMaterial.SetFloat(PID_IsNight, isNight ? 1f : 0f);
        ApplyBehaviourToggles(isNight);
    }

    /// <summary>
    /// Writes the raw progress t to _IsNight, so the palette shifts as t moves; OnTimeSwitched
    /// later sets it to exactly 0 or 1. The enable lists change only on that final switch.
    /// </summary>
    void OnTransitionProgress(float t)
    {
        if (!_initialized) return;
        _runtimeMaterial.SetFloat(PID_IsNight, t);
    }

    /// <summary>
    /// While playing, this pushes inspector edits such as mode, noise scale or palettes to the live
    /// material; before Start has finished it does nothing.
    /// </summary>
    void OnValidate()
    {
        if (!_initialized || _runtimeMaterial == null) return;
        SetupMaterial();
    }
}
