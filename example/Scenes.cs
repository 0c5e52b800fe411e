/*
 * The game's two scenes, MainMenu and 1level, built in code with the objects their scene files
 * would hold: each object's fields are set as the inspector would set them, and the host sends
 * Awake and OnEnable when the build returns. Sprites and clips are blank placeholders.
 */
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.StandIn;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

/// <summary>
/// Awake and OnEnable come only after a builder returns, so fields assigned after AddComponent are
/// in place when components first run.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Main calls this before Host.Start, so both scene names are registered before the first
    /// frame.
    /// </summary>
    public static void AddAll()
    {
        Host.AddScene("MainMenu", MainMenu);
        Host.AddScene("1level", Level1);
    }

    public static void MainMenu()
    {
        var menu = new GameObject("MainMenu").AddComponent<MainMenuUI>();
        Button(menu.transform, "Start", menu.StartGame);
        Button(menu.transform, "Quit", menu.QuitGame);

        var settings = new GameObject("Settings").AddComponent<SettingsUI>();
        // The panel starts inactive, so Program's set command must search inactive objects to
        // reach the three sliders under it.
        GameObject panel = Panel(settings.transform, "SettingsPanel");
        Set(settings, "settingsPanel", panel);
        // SettingsButton and Close get no listener here; SettingsUI receives them through its
        // private openButton and closeButton fields.
        Set(settings, "openButton", Button(settings.transform, "SettingsButton", null));
        Set(settings, "closeButton", Button(panel.transform, "Close", null));
        Set(settings, "audioMixer", new AudioMixer { name = "Mixer" });
        Set(settings, "masterSlider", Slider(panel.transform, "Master"));
        Set(settings, "musicSlider", Slider(panel.transform, "Music"));
        Set(settings, "sfxSlider", Slider(panel.transform, "SFX"));

        var music = new GameObject("MusicPlayer");
        // playOnAwake stays true, so the host starts this one-sample placeholder clip when the
        // source is enabled.
        music.AddComponent<AudioSource>().clip = AudioClip.Create("Music", 1, 1, 44100, false);
        music.AddComponent<MusicPlayer>();
    }

    public static void Level1()
    {
        new GameObject("GameState").AddComponent<GameStateManager>();
        new GameObject("Checkpoints").AddComponent<CheckpointManager>();
        new GameObject("Time").AddComponent<TimeManager>();

        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(0f, 0f, -10f);
        camera.AddComponent<UnityEngine.Camera>();
        camera.AddComponent<CameraFollow>();

        // Ground spans x -10 to 30 and Ground2 spans 33 to 60, both with tops at y 0; the pit
        // trigger fills the gap below them, at x 30 to 33 and y -4 to -2.
        Solid("Ground", new Vector2(10f, -0.5f), new Vector2(40f, 1f));
        Solid("Ground2", new Vector2(46.5f, -0.5f), new Vector2(27f, 1f));

        GameObject oneWay = Solid("OneWayPlatform", new Vector2(10f, 2f), new Vector2(3f, 0.2f));
        oneWay.AddComponent<PlatformEffector2D>();
        oneWay.AddComponent<OneWayPlatform>();

        // Starts at (0, 0.5) on Ground. The flower, checkpoint, jump pad, enemy, pit and the two
        // crystals follow to the right, at x 3, 6, 14, 22, 31.5, 36 and 40.
        GameObject player = Player(new Vector2(0f, 0.5f));

        Trigger("Flower", new Vector2(3f, 0.5f), new Vector2(0.5f, 0.5f)).AddComponent<FlowerPickup>();

        GameObject checkpoint = Trigger("Checkpoint", new Vector2(6f, 0.5f), new Vector2(0.5f, 1f));
        checkpoint.AddComponent<AudioSource>();
        checkpoint.AddComponent<Checkpoint>().activationSound = AudioClip.Create("Checkpoint", 1, 1, 44100, false);

        GameObject pad = Trigger("JumpPad", new Vector2(14f, 0.25f), new Vector2(1f, 0.5f));
        pad.AddComponent<Animator>();
        pad.AddComponent<JumpPad>();

        GameObject enemy = Trigger("Enemy", new Vector2(22f, 0.5f), new Vector2(1f, 1f));
        enemy.AddComponent<Animator>();
        // The hitbox spans x 22.5 to 23, just past the enemy's right edge at 22.5, and is parented
        // to the enemy.
        GameObject hitbox = Trigger("EnemyHitbox", new Vector2(22.75f, 0.5f), new Vector2(0.5f, 1f));
        hitbox.transform.SetParent(enemy.transform);
        hitbox.AddComponent<EnemyHitbox>();
        enemy.AddComponent<EnemyAI>().hitbox = hitbox;

        // Falling into the gap between the two grounds reaches this trigger, which uses the
        // InstantKill damage mode.
        Trigger("Pit", new Vector2(31.5f, -3f), new Vector2(3f, 2f)).AddComponent<KillOnTouch>().mode = KillOnTouch.DamageMode.InstantKill;

        GameObject canvas = new GameObject("Canvas");

        GameObject abilityPanel = Panel(canvas.transform, "AbilityPanel");
        var abilityUI = abilityPanel.AddComponent<AbilityCrystalUI>();
        Button(abilityPanel.transform, "Double Jump", abilityUI.ChooseDoubleJump);
        Button(abilityPanel.transform, "Speed Boost", abilityUI.ChooseSpeedBoost);
        // Each crystal's abilityUI is its inactive panel, whose buttons call the UI component on
        // that same panel.
        Trigger("AbilityCrystal", new Vector2(36f, 0.5f), new Vector2(1f, 1f)).AddComponent<AbilityCrystal>().abilityUI = abilityPanel;

        GameObject timePanel = Panel(canvas.transform, "TimeSwapPanel");
        var timeUI = timePanel.AddComponent<TimeSwapCrystalUI>();
        Button(timePanel.transform, "Grant", timeUI.GrantTimeSwap);
        Trigger("TimeSwapCrystal", new Vector2(40f, 0.5f), new Vector2(1f, 1f)).AddComponent<TimeSwapCrystal>().abilityUI = timePanel;

        // Both sit at y 2 over Ground2, spanning x 42.5 to 45.5 and 46.5 to 49.5; activeWhen names
        // the time state each belongs to.
        TimePlatform("DayPlatform", new Vector2(44f, 2f), TimeTilemapToggleAll.ActiveWhen.Day);
        TimePlatform("NightPlatform", new Vector2(48f, 2f), TimeTilemapToggleAll.ActiveWhen.Night);

        var health = canvas.AddComponent<HealthUI>();
        health.healthBarImage = new GameObject("HealthBar").AddComponent<Image>();
        health.healthSprites = new[] { BlankSprite(), BlankSprite(), BlankSprite(), BlankSprite(), BlankSprite() };

        var flowers = canvas.AddComponent<FlowerUI>();
        flowers.flowerIcon = new GameObject("FlowerIcon").AddComponent<Image>();
        flowers.counterText = new GameObject("FlowerCount").AddComponent<TextMeshProUGUI>();

        var pause = canvas.AddComponent<PauseMenuUI>();
        GameObject pausePanel = Panel(canvas.transform, "PausePanel");
        // pausePanel is private, so it is set through Set.
        Set(pause, "pausePanel", pausePanel);
        Button(pausePanel.transform, "Resume", pause.Resume);
        Button(pausePanel.transform, "Quit to Menu", pause.QuitToMainMenu);
        Button(pausePanel.transform, "Quit to Desktop", pause.QuitToDesktop);

        var death = new GameObject("DeathManager").AddComponent<DeathManager>();
        // deathUI is the inactive DeathPanel, and its Restart button calls DeathManager.Restart.
        death.deathUI = Panel(canvas.transform, "DeathPanel");
        death.fadeImage = new GameObject("Fade").AddComponent<Image>();
        Button(death.deathUI.transform, "Restart", death.Restart);
    }

    // ── the pieces a scene file would hold ─────────────────────────────────

    public static GameObject Player(Vector2 position)
    {
        // Program's state command and SceneTransitionManager find the player by this tag, and
        // ZoneTrigger's default playerTag matches it.
        var player = new GameObject("Player") { tag = "Player" };
        player.transform.position = position;
        player.AddComponent<Player>();
        player.AddComponent<Rigidbody2D>().gravityScale = 4f;
        player.AddComponent<BoxCollider2D>();
        player.AddComponent<Animator>();
        player.AddComponent<PlayerController2D>();
        player.AddComponent<PlayerHealth>();
        player.AddComponent<FlowerInventory>();
        var attackPoint = new GameObject("AttackPoint");
        attackPoint.transform.SetParent(player.transform);
        // Set after SetParent, so 0.8 is an offset to the player's right, not a world position.
        attackPoint.transform.localPosition = new Vector3(0.8f, 0f, 0f);
        player.AddComponent<PlayerAttack>().attackPoint = attackPoint.transform;
        return player;
    }

    /// <summary>
    /// With the collider's offset untouched, the box spans center ± size/2. For example, Ground at
    /// (10, -0.5) with size (40, 1) covers x -10 to 30 and y -1 to 0.
    /// </summary>
    public static GameObject Solid(string name, Vector2 center, Vector2 size)
    {
        var go = new GameObject(name);
        go.transform.position = center;
        go.AddComponent<BoxCollider2D>().size = size;
        return go;
    }

    public static GameObject Trigger(string name, Vector2 center, Vector2 size)
    {
        GameObject go = Solid(name, center, size);
        go.GetComponent<BoxCollider2D>().isTrigger = true;
        return go;
    }

    public static GameObject Panel(Transform parent, string name)
    {
        var panel = new GameObject(name);
        panel.transform.SetParent(parent);
        panel.AddComponent<Image>();
        // Every panel starts hidden until game code activates it.
        panel.SetActive(false);
        return panel;
    }

    public static Button Button(Transform parent, string name, Action onClick)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        var button = go.AddComponent<Button>();
        // onClick takes its own delegate type, so the Action is wrapped in a lambda; passing null
        // leaves the button without a listener.
        if (onClick != null) button.onClick.AddListener(() => onClick());
        return button;
    }

    /// <summary>
    /// A 16 by 16 texture at 16 pixels per unit makes a one-unit square sprite, with its pivot at
    /// the center.
    /// </summary>
    public static Sprite BlankSprite() => Sprite.Create(new Texture2D(16, 16), new Rect(0f, 0f, 16f, 16f), new Vector2(0.5f, 0.5f), 16f);

    /// <summary>Sets a serialized field, public or private, as the scene file would.</summary>
    public static void Set(object target, string field, object value)
        => target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    private static Slider Slider(Transform parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        // No range or value is set here.
        return go.AddComponent<Slider>();
    }

    private static void TimePlatform(string name, Vector2 center, TimeTilemapToggleAll.ActiveWhen activeWhen)
    {
        GameObject platform = Solid(name, center, new Vector2(3f, 0.5f));
        platform.AddComponent<UnityEngine.Tilemaps.Tilemap>();
        platform.AddComponent<TilemapRenderer>();
        platform.AddComponent<TimeTilemapToggleAll>().activeWhen = activeWhen;
    }
}
