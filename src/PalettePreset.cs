/*
 * Defines an editor-creatable asset holding seven colour-grading offsets. They are all zero by
 * default, so an untouched preset changes nothing. GetValues copies them into the serializable
 * PresetValues struct, and its Lerp blends two snapshots field by field, so callers can
 * interpolate between presets without modifying the assets.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Time/Palette Preset", fileName = "NewPalettePreset")]
public class PalettePreset : ScriptableObject
{
    [Header("Identity")]
    [Tooltip("Human-readable label shown in the NightPreset dropdown.")]
    public string presetName = "New Preset";

    [Header("Color Adjustments  (day = all zero / neutral)")]
    [Tooltip("Rotates all hues. −180 to +180 degrees.")]
    [Range(-180f, 180f)] public float hueShift    = 0f;

    [Tooltip("Shifts every pixel's HSV saturation uniformly. −1 = fully desaturated, +1 = maximum boost.")]
    [Range(-1f, 1f)]     public float saturation  = 0f;

    [Tooltip("Additive brightness offset on the V channel. −1 = black, +1 = white.")]
    [Range(-1f, 1f)]     public float brightness  = 0f;

    [Tooltip("Contrast multiplier around mid-grey. −1 = flat grey, +1 = fully clamped.")]
    [Range(-1f, 1f)]     public float contrast    = 0f;

    [Tooltip("Smart saturation: boosts low-saturation pixels more than vivid ones, preserving already-saturated colours. −1 / +1 = full range.")]
    [Range(-1f, 1f)]     public float vibrance    = 0f;

    [Tooltip("Warm/cool shift on the Red–Blue axis. +1 = warm (amber), −1 = cool (blue).")]
    [Range(-1f, 1f)]     public float temperature = 0f;

    [Tooltip("Green–Magenta axis tint. +1 = green push, −1 = magenta push.")]
    [Range(-1f, 1f)]     public float tint        = 0f;

    // Convenience factory — the "do nothing" preset.
    public static PalettePreset Neutral()
    {
        // CreateInstance makes an in-memory object rather than a saved asset; every adjustment
        // keeps its zero default, so only the name differs from a fresh preset.
        var p = CreateInstance<PalettePreset>();
        p.presetName = "Neutral";
        return p;
    }

    [System.Serializable]
    public struct PresetValues
    {
        /// <summary>
        /// Mirrors the asset's adjustment fields one for one; a field added to the class must also
        /// be added here, in the constructor and in Lerp to be carried through.
        /// </summary>
        public float hueShift, saturation, brightness, contrast, vibrance, temperature, tint;

        public PresetValues(PalettePreset src)
        {
            hueShift    = src.hueShift;
            saturation  = src.saturation;
            brightness  = src.brightness;
            contrast    = src.contrast;
            vibrance    = src.vibrance;
            temperature = src.temperature;
            tint        = src.tint;
        }

        /// <summary>
        /// default zeroes every field, which matches the asset's own neutral defaults.
        /// </summary>
        public static PresetValues Neutral => default;

        /// <summary>
        /// Mathf.Lerp clamps t to 0–1, so t = 0.25 between hueShift 0 and 40 gives 10; hue is
        /// blended as a plain number, so −170 and 170 at t = 0.5 give 0.
        /// </summary>
        public static PresetValues Lerp(PresetValues a, PresetValues b, float t) => new PresetValues
        {
            hueShift    = Mathf.Lerp(a.hueShift,    b.hueShift,    t),
            saturation  = Mathf.Lerp(a.saturation,  b.saturation,  t),
            brightness  = Mathf.Lerp(a.brightness,  b.brightness,  t),
            contrast    = Mathf.Lerp(a.contrast,    b.contrast,    t),
            vibrance    = Mathf.Lerp(a.vibrance,    b.vibrance,    t),
            temperature = Mathf.Lerp(a.temperature, b.temperature, t),
            tint        = Mathf.Lerp(a.tint,        b.tint,        t),
        };
    }

    public PresetValues GetValues() => new PresetValues(this);
}
