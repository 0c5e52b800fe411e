/*
 * Scene-flow tests: each one builds scenes through Host.AddScene callbacks and starts the host. It
 * then advances frames or seconds and presses keys or clicks buttons. Finally it checks the active
 * scene name, the object tagged Player and singleton instances. The Menu, Portals and Relink
 * helpers each register two scenes and start the host, so a test that calls one of them only has
 * to drive input and assert.
 */
using System.Linq;
using Camera;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class SceneTests : GameTest
{
    private static string Active => SceneManager.GetActiveScene().name;

    /// <summary>
    /// Null when no object carries the Player tag, as in the Untagged portal case.
    /// </summary>
    private static GameObject PlayerObject => GameObject.FindWithTag("Player");

    private static T Add<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

    private static void Ground() => Scenes.Solid("Ground", new Vector2(0f, -0.5f), new Vector2(40f, 1f));

    private static void Entrance(string id, Vector3 position)
    {
        var entrance = Add<SceneEntrance>("Entrance");
        entrance.entranceID = id;
        entrance.transform.position = position;
    }

    /// <summary>
    /// Without a manager the menu has no SceneTransitionManager at all. The Level player starts at
    /// the origin, so reaching (5, 2, 0) can only come from the from_menu entrance.
    /// </summary>
    private static void Menu(bool manager)
    {
        Host.AddScene("Menu", () =>
        {
            if (manager)
            {
                var fade = Add<Image>("Transition");
                fade.gameObject.AddComponent<SceneTransitionManager>().fadeImage = fade;
            }
            var loader = Add<MenuSceneLoader>("Loader");
            Scenes.Button(loader.transform, "Start", loader.StartGame);
        });
        Host.AddScene("Level", () =>
        {
            Scenes.Player(Vector2.zero);
            Entrance("from_menu", new Vector3(5f, 2f, 0f));
        });
        Host.Start();
    }

    [Fact]
    public void MenuStartFadesThenLoadsAtTheEntrance()
    {
        Menu(true);
        Time.timeScale = 0f; // the fade runs in unscaled time
        Click("Start");
        // Still on Menu at 0.4 s yet on Level by 0.6 s, so the load happens partway through the
        // fade rather than on the click.
        Seconds(0.4f);
        Assert.Equal("Menu", Active);
        Seconds(0.2f);
        Assert.Equal("Level", Active);
        Assert.Equal(new Vector3(5f, 2f, 0f), PlayerObject.transform.position);
        Seconds(0.6f);
        // The manager carries into Level, and 0.6 s later its fade image is clear again.
        Assert.True(SceneTransitionManager.Instance);
        Assert.Equal(0f, SceneTransitionManager.Instance.fadeImage.color.a);
    }

    [Fact]
    public void MenuStartWithoutTransitionManagerLogsAnError()
    {
        Menu(false);
        Assert.Contains("Error: [MenuSceneLoader]", Log(() => Click("Start")));
        Seconds(1f);
        Assert.Equal("Menu", Active);
    }

    /// <summary>
    /// Scene A places, left to right, the player at x 0, a flower at 1.5 and a portal at 4 aimed at
    /// entrance door. Scene B has its own manager named State2 and a fresh player, so B's asserts
    /// can tell carried state from rebuilt state.
    /// </summary>
    private static void Portals(string walker)
    {
        Host.AddScene("A", () =>
        {
            Add<GameStateManager>("State");
            Add<SceneTransitionManager>("Transition");
            Ground();
            Scenes.Player(new Vector2(0f, 0.5f)).tag = walker;
            Scenes.Trigger("Flower", new Vector2(1.5f, 0.5f), new Vector2(0.5f, 0.5f)).AddComponent<FlowerPickup>();
            var portal = Scenes.Trigger("Portal", new Vector2(4f, 0.5f), Vector2.one).AddComponent<Portal>();
            portal.targetEntranceID = "door";
        });
        Host.AddScene("B", () =>
        {
            Add<GameStateManager>("State2");
            Ground();
            Scenes.Player(new Vector2(0f, 0.5f));
            Entrance("door", new Vector3(-5f, 0.5f, 0f));
        });
        Host.Start();
        Frames(1);
        // The null-conditional skips the damage when the walker tag is not Player and no player is
        // found.
        PlayerObject?.GetComponent<PlayerHealth>().TakeDamage(25f);
        // Walking right for 0.6 s crosses the flower and then the portal; the extra second lets
        // the load finish.
        Host.Press(Key.RightArrow);
        Seconds(0.6f);
        Host.Release(Key.RightArrow);
        Seconds(1f);
    }

    [Fact]
    public void PortalCarriesThePlayerAndItsStateToTheEntrance()
    {
        Portals("Player");
        Assert.Equal("B", Active);
        Assert.Equal(-5f, PlayerObject.transform.position.x, 2);
        // 75 is what is left after the 25 damage taken in scene A, and the flower was picked up
        // there, so both were carried into B.
        Assert.Equal(75f, PlayerObject.GetComponent<PlayerHealth>().CurrentHealth);
        Assert.Equal(1, PlayerObject.GetComponent<FlowerInventory>().CurrentFlowers);
        // Only A's manager remains, so B's own copy was dropped on arrival.
        Assert.Equal("State", Object.FindObjectsByType<GameStateManager>(FindObjectsSortMode.None).Single().name);
    }

    [Fact]
    public void PortalIgnoresOtherTags()
    {
        Portals("Untagged");
        Assert.Equal("A", Active);
    }

    /// <summary>
    /// Index 1 is Level, the second scene registered, so the load runs after Start's GameManager
    /// exists. Each flag leaves one piece out for the warning theory.
    /// </summary>
    private static void Relink(bool player, bool follow, bool parallax)
    {
        Host.AddScene("Start", () => Add<GameManager>("Scripts"));
        Host.AddScene("Level", () =>
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<UnityEngine.Camera>();
            if (follow) camera.AddComponent<CameraFollow>();
            if (parallax) Add<ParallaxBackground>("Background");
            if (player) Scenes.Player(Vector2.zero);
        });
        Host.Start();
        SceneManager.LoadScene(1);
    }

    [Fact]
    public void AfterALoadTheCameraAndBackgroundFollowTheNewScene()
    {
        Relink(true, true, true);
        Frames(1);
        Assert.Same(PlayerObject.transform, Object.FindFirstObjectByType<CameraFollow>().target);
        Assert.Same(UnityEngine.Camera.main.transform, Object.FindFirstObjectByType<ParallaxBackground>().cameraTarget);
    }

    [Theory]
    [InlineData(false, true, true, "No GameObject tagged 'Player'")]
    [InlineData(true, false, true, "CameraFollow not found")]
    [InlineData(true, true, false, "ParallaxBackground not found")]
    public void RelinkWarnsOfWhatTheSceneLacks(bool player, bool follow, bool parallax, string warning)
    {
        Relink(player, follow, parallax);
        Assert.Contains("Warning: [GameManager] " + warning, Log(() => Frames(1)));
    }

    [Fact]
    public void OneMusicPlayerOutlivesSceneLoads()
    {
        // Clicking Start and then loading MainMenu again makes two further loads, either of which
        // could add a second MusicPlayer.
        Scenes.AddAll();
        Host.Start();
        MusicPlayer music = MusicPlayer.Instance;
        Click("Start");
        Frames(1);
        SceneManager.LoadScene("MainMenu");
        Frames(2);
        Assert.Same(music, Object.FindObjectsByType<MusicPlayer>(FindObjectsSortMode.None).Single());
        Assert.True(music.audioSource.isPlaying);
    }

    [Fact]
    public void PlayerInstanceIsTheLivePlayerUntilItIsDestroyed()
    {
        Load(() => Scenes.Player(Vector2.zero));
        Player first = Player.Instance;
        // Destroy takes effect at the end of the frame, so each check waits one frame.
        Player second = Object.Instantiate(first.gameObject).GetComponent<Player>();
        Object.Destroy(first.gameObject);
        Frames(1);
        Assert.Same(second, Player.Instance);
        Object.Destroy(second.gameObject);
        Frames(1);
        Assert.Null(Player.Instance);
    }

    [Fact]
    public void SceneDebuggerLogsThePlayers()
    {
        Load(() =>
        {
            Scenes.Player(Vector2.zero);
            Add<SceneDebugger>("Debugger");
        });
        string log = Log(() => Frames(1));
        Assert.Contains("[SceneDebugger] Found 1 Player components", log);
        Assert.Contains("has Player.cs = True", log);
    }
}
