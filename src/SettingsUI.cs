/*
 * Settings panel that links three sliders to three AudioMixer parameters and keeps them in
 * PlayerPrefs. Start reads the saved values, sets the sliders and the mixer, and only then
 * registers button and slider listeners. Each slider change converts the value to decibels for the
 * mixer and stores the raw value. Close writes PlayerPrefs out and hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

/// <summary>
/// Full settings panel.
/// Wire up three AudioMixer parameters (exposed as MasterVolume, MusicVolume, SFXVolume) and
/// three UI Sliders. The panel GameObject starts hidden; Open() / Close()
/// toggle it.
/// </summary>
public class SettingsUI : MonoBehaviour
{
    [Header("UI References")]
    [SerializeField] private GameObject settingsPanel;   // the whole overlay panel
    [SerializeField] private Button openButton;           // gear icon on MainMenu
    [SerializeField] private Button closeButton;          // ✕ inside panel (optional)

    [Header("Audio Mixer")]
    [SerializeField] private AudioMixer audioMixer;

    [Header("Sliders")]
    [SerializeField] private Slider masterSlider;
    [SerializeField] private Slider musicSlider;
    [SerializeField] private Slider sfxSlider;

    // PlayerPrefs keys
    private const string MasterKey = "MasterVolume";
    /// <summary>
    /// Each key string is both the PlayerPrefs key and the exposed mixer parameter name passed to
    /// SetFloat, so the two must match.
    /// </summary>
    private const string MusicKey = "MusicVolume";
    private const string SFXKey = "SFXVolume";

    /// <summary>
    /// The panel is hidden here, before Start registers the buttons that can reopen it.
    /// </summary>
    private void Awake()
    {
        if (settingsPanel != null)
        {
            settingsPanel.SetActive(false);
        }
    }

    private void Start()
    {
        // ---------------- LOAD SAVED VALUES ----------------
        float masterValue = PlayerPrefs.GetFloat(MasterKey, 0.75f);
        // 0.75 is used when a key has never been saved; the master default above is the same.
        float musicValue = PlayerPrefs.GetFloat(MusicKey, 0.75f);
        float sfxValue = PlayerPrefs.GetFloat(SFXKey, 0.75f);

        // ---------------- APPLY TO SLIDERS ----------------
        if (masterSlider != null) masterSlider.value = masterValue;
        // These assignments run before the code-added listeners below exist, so they do not call
        // the callbacks and re-save the values.
        if (musicSlider != null) musicSlider.value = musicValue;
        if (sfxSlider != null) sfxSlider.value = sfxValue;

        // ---------------- APPLY TO AUDIO MIXER ----------------
        ApplyMasterVolume(masterValue);
        // The mixer is set directly here because the slider assignments above trigger no code
        // listener, and this still works when a slider is unassigned.
        ApplyMusicVolume(musicValue);
        ApplySFXVolume(sfxValue);

        // ---------------- BUTTON: OPEN ----------------
        if (openButton != null)
        {
            openButton.onClick.AddListener(Open);
            Debug.Log("[SettingsUI] openButton listener registered.");
        }
        else
        {
            Debug.LogError("[SettingsUI] openButton is NULL! Drag the Settings button into the Inspector.");
        }

        // ---------------- BUTTON: CLOSE ----------------
        if (closeButton != null)
        {
            closeButton.onClick.AddListener(Close);
            Debug.Log("[SettingsUI] closeButton listener registered.");
        }
        else
        {
            Debug.LogWarning("[SettingsUI] closeButton is not assigned.");
        }

        // ---------------- SLIDER LISTENERS ----------------
        if (masterSlider != null)
            masterSlider.onValueChanged.AddListener(OnMasterChanged);

        if (musicSlider != null)
            musicSlider.onValueChanged.AddListener(OnMusicChanged);

        if (sfxSlider != null)
            sfxSlider.onValueChanged.AddListener(OnSFXChanged);
    }

    // -------------------------------------------------------
    // OPEN / CLOSE PANEL
    // -------------------------------------------------------

    public void Open()
    {
        Debug.Log("[SettingsUI] Open() was called");

        if (settingsPanel != null)
        {
            Debug.Log("[SettingsUI] settingsPanel found, activating...");
            settingsPanel.SetActive(true);
        }
        else
        {
            Debug.LogError("[SettingsUI] settingsPanel is NULL! Assign it in the Inspector.");
        }
    }

    public void Close()
    {
        Debug.Log("[SettingsUI] Close() was called");

        // The slider callbacks only call SetFloat; this Save writes the stored volumes to disk.
        PlayerPrefs.Save();   // save all volume values

        if (settingsPanel != null)
        {
            settingsPanel.SetActive(false);
        }
        else
        {
            Debug.LogError("[SettingsUI] settingsPanel is NULL!");
        }
    }

    // -------------------------------------------------------
    // SLIDER CALLBACKS
    // -------------------------------------------------------

    public void OnMasterChanged(float value)
    {
        // The linear slider value is stored, not the decibel value, so Start can put it straight
        // back on the slider.
        ApplyMasterVolume(value);
        PlayerPrefs.SetFloat(MasterKey, value);
    }

    public void OnMusicChanged(float value)
    {
        ApplyMusicVolume(value);
        PlayerPrefs.SetFloat(MusicKey, value);
    }

    public void OnSFXChanged(float value)
    {
        ApplySFXVolume(value);
        PlayerPrefs.SetFloat(SFXKey, value);
    }

    // -------------------------------------------------------
    // APPLY VOLUME TO MIXER
    // -------------------------------------------------------

    private void ApplyMasterVolume(float linear)
    {
        // With no mixer assigned the volume is skipped, but the slider and PlayerPrefs still
        // update.
        if (audioMixer != null)
            audioMixer.SetFloat(MasterKey, LinearToDb(linear));
    }

    private void ApplyMusicVolume(float linear)
    {
        if (audioMixer != null)
            audioMixer.SetFloat(MusicKey, LinearToDb(linear));
    }

    private void ApplySFXVolume(float linear)
    {
        if (audioMixer != null)
            audioMixer.SetFloat(SFXKey, LinearToDb(linear));
    }

    // -------------------------------------------------------
    // VOLUME MATH HELPER
    // -------------------------------------------------------

    private static float LinearToDb(float linear)
    {
        // Converts linear gain to decibels: 1 gives 0 dB, 0.75 about −2.5 dB, 0.5 about −6 dB. A
        // value of 0 is raised to 0.0001, giving −80 dB instead of Log10(0), which is negative
        // infinity.
        return Mathf.Log10(Mathf.Max(linear, 0.0001f)) * 20f;
    }
}
