/*
 * Tests for the typed intro, the pause menu, volume settings, level-complete buttons, notes,
 * diaries and a dropdown sample. Each test builds its objects inside a scene callback and drives
 * keys, clicks or slider values. It judges a panel shown by whether an active object of that name
 * can be found, and judges pausing by Time.timeScale being 0 or 1. The persistence test deletes
 * PlayerPrefs.txt in a finally block so saved volumes cannot carry into later tests.
 */
using System.IO;
using System.Linq;
using Enviorment;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class ScreenTests : GameTest
{
    private static string Active => SceneManager.GetActiveScene().name;

    private static T Add<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

    /// <summary>
    /// FindObjectsByType skips inactive objects by default, so a hidden panel reads as not shown.
    /// </summary>
    private static bool Shown(string name) => Object.FindObjectsByType<Transform>(FindObjectsSortMode.None).Any(t => t.name == name);

    [Fact]
    public void IntroTypesTheStoryThenSpaceLoadsTheGame()
    {
        TextMeshProUGUI story = null;
        Host.AddScene("Intro", () =>
        {
            var intro = Add<IntroScreen>("Intro");
            story = intro.storyText = Add<TextMeshProUGUI>("Story");
            intro.pressSpaceText = Add<TextMeshProUGUI>("Press");
            intro.tipText = Add<TextMeshProUGUI>("Tip");
            intro.gameSceneName = "Game";
        });
        Host.AddScene("Game", () => { });
        Host.Start();
        // The first character appears only after the second 0.025 s frame and the next after the
        // third. The loop then allows up to 600 frames for the rest of the story.
        Host.Frame(0.025f);
        Host.Frame(0.025f);
        Assert.Equal("W", story.text);
        Host.Frame(0.025f);
        Assert.Equal("Wh", story.text);
        for (int i = 0; i < 600 && !story.text.EndsWith("use for it."); i++) Host.Frame();
        Assert.EndsWith("use for it.", story.text);
        Seconds(0.4f);
        // The first Space after the text finishes keeps the intro and leaves the tip hidden. Eight
        // frames later both prompts show, and only the second Space loads the game scene.
        Press(Key.Space);
        Assert.Equal("Intro", Active);
        Assert.False(Shown("Tip"));
        Frames(8);
        Assert.True(Shown("Press") && Shown("Tip"));
        Press(Key.Space);
        Assert.Equal("Game", Active);
    }

    [Fact]
    public void EscapePausesAndTheButtonsResumeOrLeave()
    {
        // Each Escape toggles the pause panel together with the time scale, between 0 and 1.
        Host.AddScene("1level", Scenes.Level1);
        Host.AddScene("MainMenu", Scenes.MainMenu);
        Host.Start();
        Frames(1);
        Press(Key.Escape);
        Assert.True(Shown("PausePanel"));
        Assert.Equal(0f, Time.timeScale);
        Press(Key.Escape);
        Assert.False(Shown("PausePanel"));
        Assert.Equal(1f, Time.timeScale);
        Press(Key.Escape);
        Click("Resume");
        Assert.False(Shown("PausePanel"));
        Assert.Equal(1f, Time.timeScale);
        Press(Key.Escape);
        // Quit to Desktop only sets Host.QuitRequested and leaves the panel up, so Quit to Menu
        // can be clicked next. That button restores a time scale of 1 at once, while MainMenu
        // becomes active only after one frame.
        Click("Quit to Desktop");
        Assert.True(Host.QuitRequested);
        Click("Quit to Menu");
        Assert.Equal(1f, Time.timeScale);
        Frames(1);
        Assert.Equal("MainMenu", Active);
    }

    /// <summary>
    /// When field is audioMixer that field gets the fresh mixer; for any other name that field is
    /// set to null, which is how the error test removes openButton.
    /// </summary>
    private static AudioMixer Settings(string field = "audioMixer")
    {
        var mixer = new AudioMixer();
        Host.AddScene("MainMenu", () =>
        {
            Scenes.MainMenu();
            Scenes.Set(Object.FindFirstObjectByType<SettingsUI>(), field, field == "audioMixer" ? mixer : null);
        });
        Host.Start();
        Frames(1);
        return mixer;
    }

    /// <summary>
    /// Includes inactive sliders, since they sit on the settings panel, which can be hidden.
    /// </summary>
    private static Slider Slider(string name)
        => Object.FindObjectsByType<Slider>(FindObjectsInactive.Include, FindObjectsSortMode.None).First(s => s.name == name);

    /// <summary>
    /// Returns NaN when the mixer holds no value for the key, so a missing write fails the
    /// comparison instead of matching a default.
    /// </summary>
    private static float Db(AudioMixer mixer, string key) => mixer.GetFloat(key, out float db) ? db : float.NaN;

    [Fact]
    public void SettingsKeepTheVolumesForTheNextStart()
    {
        try
        {
            AudioMixer mixer = Settings();
            Click("SettingsButton");
            Assert.True(Shown("SettingsPanel"));
            Slider("Music").value = 0.5f;
            // The expected decibels follow 20 * log10(value): 0.5 gives -6.0206 dB.
            Assert.Equal(-6.0206f, Db(mixer, "MusicVolume"), 3);
            Click("Close");
            Assert.False(Shown("SettingsPanel"));
            // Resetting and building the menu again acts as the next start. Music comes back at
            // 0.5 with its -6.0206 dB, while Master, never moved, reads 0.75 and -2.4988 dB, which
            // is 20 * log10(0.75).
            Host.Reset();
            mixer = Settings();
            Assert.Equal(0.5f, Slider("Music").value);
            Assert.Equal(-6.0206f, Db(mixer, "MusicVolume"), 3);
            Assert.Equal(0.75f, Slider("Master").value);
            Assert.Equal(-2.4988f, Db(mixer, "MasterVolume"), 3);
        }
        finally
        {
            File.Delete("PlayerPrefs.txt");
        }
    }

    /// <summary>
    /// At 0 the logarithm has no finite value, so the expected level is the floor of -80 dB, while
    /// 0.1 gives 20 * log10(0.1) = -20. Each slider also saves its raw value in PlayerPrefs under
    /// the mixer key, and the -1 default makes a missing save fail.
    /// </summary>
    [Theory]
    [InlineData("Master", "MasterVolume", 0f, -80f)]
    [InlineData("SFX", "SFXVolume", 0.1f, -20f)]
    public void EachSliderSetsItsMixerParameterInDecibels(string slider, string key, float value, float db)
    {
        AudioMixer mixer = Settings();
        Slider(slider).value = value;
        Assert.Equal(db, Db(mixer, key), 3);
        Assert.Equal(value, PlayerPrefs.GetFloat(key, -1f));
    }

    [Fact]
    public void SettingsWithoutAnOpenButtonLogAnError()
    {
        Assert.Contains("Error: [SettingsUI] openButton is NULL", Log(() => Settings("openButton")));
    }

    [Fact]
    public void VolumeSliderSetsItsSource()
    {
        Slider slider = null;
        AudioSource source = null;
        Load(() =>
        {
            slider = Add<Slider>("Volume");
            source = slider.gameObject.AddComponent<AudioSource>();
            slider.gameObject.AddComponent<SimpleVolume>().slider = slider;
        });
        Frames(1);
        slider.value = 0.3f;
        Assert.Equal(0.3f, source.volume);
    }

    /// <summary>
    /// MainMenu is registered first, so index 1 loads Level. The time scale is zeroed before the
    /// click to show that each button sets it back to 1.
    /// </summary>
    [Theory]
    [InlineData("Restart", "Level")]
    [InlineData("Main Menu", "MainMenu")]
    public void LevelCompleteButtonsLoadWithTimeRunning(string button, string scene)
    {
        Host.AddScene("MainMenu", () => { });
        Host.AddScene("Level", () =>
        {
            var ui = Add<LevelCompleteUI>("Complete");
            Scenes.Button(ui.transform, "Restart", ui.RestartLevel);
            Scenes.Button(ui.transform, "Main Menu", ui.GoToMainMenu);
        });
        Host.Start();
        SceneManager.LoadScene(1);
        Frames(1);
        var old = Object.FindFirstObjectByType<LevelCompleteUI>();
        Time.timeScale = 0f;
        Click(button);
        Frames(1);
        Assert.Equal(scene, Active);
        // A destroyed Unity object compares as false, so this checks that the old scene's UI is
        // gone.
        Assert.False(old);
        Assert.Equal(1f, Time.timeScale);
    }

    /// <summary>
    /// The 1 x 1 trigger sits on the player's spawn point, so the player starts inside it, standing
    /// on the ground.
    /// </summary>
    private static T AtPlayer<T>(string name) where T : Component
    {
        Scenes.Solid("Ground", new Vector2(0f, -0.5f), new Vector2(40f, 1f));
        Scenes.Player(new Vector2(0f, 0.5f));
        return Scenes.Trigger(name, new Vector2(0f, 0.5f), Vector2.one).AddComponent<T>();
    }

    [Fact]
    public void BookShowsItsHintAndEOrEscapeOrLeavingClosesTheNote()
    {
        Load(() =>
        {
            var book = AtPlayer<BookNoteInteract>("Book");
            book.notePanel = new GameObject("Note");
            book.hintUI = new GameObject("Hint");
        });
        Frames(2);
        Assert.True(Shown("Hint"));
        // E opens the note, hides the hint and stops time; pressing E again closes it and restores
        // time.
        Press(Key.E);
        Assert.True(Shown("Note") && !Shown("Hint"));
        Assert.Equal(0f, Time.timeScale);
        Press(Key.E);
        Assert.False(Shown("Note"));
        Assert.Equal(1f, Time.timeScale);
        Press(Key.E);
        // Escape also closes a note that was just opened with E.
        Press(Key.Escape);
        Assert.False(Shown("Note"));
        Assert.Equal(1f, Time.timeScale);
        Press(Key.E);
        Time.timeScale = 1f; // time runs again, as another note's close sets it
        // Walking right for half a second carries the player out of the 1 x 1 trigger, which must
        // close the open note and hide the hint.
        Host.Press(Key.RightArrow);
        Seconds(0.5f);
        Assert.False(Shown("Note"));
        Assert.False(Shown("Hint"));
    }

    [Fact]
    public void QTogglesTheNoteAndThePause()
    {
        Load(() => Add<OpenNoteOnQ>("Q").notePanel = new GameObject("Note"));
        Assert.False(Shown("Note"));
        Press(Key.Q);
        Assert.True(Shown("Note"));
        Assert.Equal(0f, Time.timeScale);
        Press(Key.Q);
        Assert.False(Shown("Note"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Theory]
    [InlineData("DiaryPanel")]
    [InlineData("DiaryUI")]
    public void QAtADiaryShowsItsTextUntilClose(string panel)
    {
        TMP_Text text = null;
        Load(() =>
        {
            AtPlayer<DiaryInteract>("Diary").diaryText = "Day one";
            var ui = Add<DiaryPanelUI>("DiaryUI");
            // In the DiaryPanel case the panel is its own object; otherwise the DiaryPanelUI
            // object serves as the panel. The Close button is parented under whichever one is
            // used.
            if (panel == "DiaryPanel") ui.panelRoot = new GameObject(panel);
            text = ui.textField = Add<TextMeshProUGUI>("Text");
            Scenes.Button((ui.panelRoot ?? ui.gameObject).transform, "Close", ui.Close);
        });
        Frames(1);
        Press(Key.Q);
        Assert.Equal("Day one", text.text);
        Assert.True(Shown(panel));
        Assert.Equal(0f, Time.timeScale);
        Click("Close");
        Assert.False(Shown(panel));
        Assert.Equal(1f, Time.timeScale);
    }

    /// <summary>
    /// Submit writes both dropdown values. With the placeholder dropdown at 2 the text reads 1 - 2
    /// after the plain one's 1, while -1 counts as no selection and yields the error text.
    /// </summary>
    [Theory]
    [InlineData(2, "Selected values:\n1 - 2")]
    [InlineData(-1, "Error: Please make a selection")]
    public void DropdownButtonWritesTheSelection(int placeholder, string expected)
    {
        TMP_Text text = null;
        Load(() =>
        {
            var sample = Add<DropdownSample>("Sample");
            // Scenes.Set fills the sample's fields by name: the output text and the two dropdowns.
            Scenes.Set(sample, "text", text = Add<TextMeshProUGUI>("Text"));
            var plain = Add<TMP_Dropdown>("Plain");
            var withPlaceholder = Add<TMP_Dropdown>("Placeholder");
            plain.value = 1;
            withPlaceholder.value = placeholder;
            Scenes.Set(sample, "dropdownWithoutPlaceholder", plain);
            Scenes.Set(sample, "dropdownWithPlaceholder", withPlaceholder);
            Scenes.Button(sample.transform, "Submit", sample.OnButtonClick);
        });
        Click("Submit");
        Assert.Equal(expected, text.text);
    }
}
