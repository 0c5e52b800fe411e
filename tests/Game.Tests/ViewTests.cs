/*
 * Tests for camera followers, parallax layers, the transform gizmo, palette blending and game
 * flags. Camera, At, Level and Background build the pieces each case needs. Values are read after
 * one frame or after running the player right with D. Tolerances are used where smoothing makes
 * exact positions depend on frame time.
 */
using System;
using System.Linq;
using Camera;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.StandIn;
using Xunit;

public class ViewTests : GameTest
{
    [Theory]
    [InlineData(typeof(CameraFollow))]
    [InlineData(typeof(GameCamera.CameraFollow))]
    [InlineData(typeof(StableCameraFollow2D))]
    public void CamerasLagBehindThenSettleOnTheRunningPlayer(Type follower)
    {
        Load(() =>
        {
            Level();
            // Each follower gets an offset one unit up: through offsetXY for StableCameraFollow2D
            // and through the offset field for the other two.
            Component c = Camera(0f).AddComponent(follower);
            if (c is StableCameraFollow2D stable) stable.offsetXY = Vector2.up;
            else Scenes.Set(c, "offset", new Vector3(0f, 1f, -10f));
        });
        Transform cam = UnityEngine.Camera.main.transform, player = GameObject.FindWithTag("Player").transform;
        Run(1f);
        // While running, the camera trails by more than 0.1. Two seconds after the key is released
        // it is within 0.11 of the player and the offset height, and z stays at -10.
        Assert.True(cam.position.x < player.position.x - 0.1f);

        Seconds(2f);
        Assert.Equal(player.position.x, cam.position.x, 0.11f);
        Assert.Equal(player.position.y + 1f, cam.position.y, 0.11f);
        Assert.Equal(-10f, cam.position.z);
    }

    /// <summary>
    /// Target x 2.3 plus offset x 1 gives 3.3, which speed 0 reaches in one frame, while speed 10
    /// gets only part way from 0, to 0.50662. With bounds, a target of 121 clamps to 100. Pixel
    /// snap rounds 3.3 to 3.3125, the nearest sixteenth (53/16).
    /// </summary>
    [Theory]
    [InlineData(0f, false, false, 2.3f, 3.3f)]
    [InlineData(10f, false, false, 2.3f, 0.50662f)]
    [InlineData(0f, true, false, 120f, 100f)]
    [InlineData(0f, false, true, 2.3f, 3.3125f)]
    public void CameraFollowSmoothsClampsAndSnaps(float speed, bool bounds, bool snap, float targetX, float expectedX)
    {
        CameraFollow follow = null;
        Load(() =>
        {
            At(targetX, 0f).tag = "Player";
            follow = new GameObject("Camera").AddComponent<CameraFollow>();
            follow.offset = new Vector3(1f, 0f, -7f);
            follow.followSpeed = speed;
            follow.useBounds = bounds;
            follow.pixelSnap = snap;
        });
        Frames(1);

        Assert.Equal(expectedX, follow.transform.position.x, 0.0001f);
        Assert.Equal(-7f, follow.transform.position.z);
    }

    /// <summary>
    /// Without walls each axis moves by its speed fraction of the way to the target in one frame: 4
    /// * 0.5 = 2 and 8 * 0.25 = 2. With walls at -1 and 1, 5 * 0.5 = 2.5 clamps to 1 and -5 * 0.25
    /// = -1.25 clamps to -1.
    /// </summary>
    [Theory]
    [InlineData(false, 4f, 8f, 2f, 2f)]
    [InlineData(true, 5f, -5f, 1f, -1f)]
    public void GameCameraSmoothsEachAxisWithinItsWalls(bool walls, float x, float y, float ex, float ey)
    {
        GameCamera.CameraFollow follow = null;
        Load(() =>
        {
            At(x, y).tag = "Player";
            follow = Camera(0f).AddComponent<GameCamera.CameraFollow>();
            follow.horizontalSmoothSpeed = 0.5f;
            follow.verticalSmoothSpeed = 0.25f;
            // One transform serves as both left wall and ground, and the other as both right wall
            // and ceiling.
            if (!walls) return;
            follow.leftWall = follow.groundLevel = At(-1f, -1f);
            follow.rightWall = follow.ceilingLevel = At(1f, 1f);
        });
        Frames(1);

        Assert.Equal(new Vector3(ex, ey, -10f), follow.transform.position);
    }

    [Fact]
    public void ParallaxLayerScrollsAndItsCopiesWrapAboutTheCamera()
    {
        Transform cam = null;
        Load(() =>
        {
            Level();
            cam = Camera(0f).AddComponent<CameraFollow>().transform;
            var sky = new GameObject("Sky");
            // 32 x 16 pixels at 16 per unit make a sprite 2 units wide.
            sky.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(32, 16), new Rect(0f, 0f, 32f, 16f), new Vector2(0.5f, 0.5f), 16f);
            Background(sky.transform, 0f);
        });
        Run(3f);

        float camX = cam.position.x;
        float[] xs = UnityEngine.Object.FindObjectsByType<SpriteRenderer>(FindObjectsSortMode.None).Select(c => c.transform.position.x).OrderBy(x => x).ToArray();
        // Five copies lie 2 units apart, the first 3 to 5 units left of the camera. The remainder
        // check puts them on the 2-unit grid shifted by half the camera x, which is the layer's
        // own scroll.
        Assert.Equal(5, xs.Length);
        Assert.InRange(xs[0], camX - 5f, camX - 3f);
        for (int i = 1; i < 5; i++) Assert.Equal(xs[0] + 2f * i, xs[i], 0.001f);
        Assert.Equal(0.0, Math.IEEERemainder(xs[0] - camX * 0.5f, 2.0), 0.001);
    }

    /// <summary>
    /// With speedY 0.5 and vertical follow on, a camera at y -10 moves the sky to -5 when no flag
    /// is set. The clamp flags hold it at its start height of 0 whether the camera goes down or up.
    /// </summary>
    [Theory]
    [InlineData("", -10f, -5f)]
    [InlineData("clampToFloor", -10f, 0f)]
    [InlineData("sinkToFloor", -10f, -7f)]
    [InlineData("clampToCeiling", 10f, 0f)]
    [InlineData("followVertical", -2f, 0f)]
    public void ParallaxLayerHoldsItsHeightAsItsFlagsSay(string flag, float cameraY, float expectedY)
    {
        Transform cam = null, sky = null;
        Load(() =>
        {
            cam = Camera(0f).transform;
            sky = new GameObject("Sky").transform;
            ParallaxBackground bg = Background(sky, 0.5f, cam);
            bg.enableVerticalFollow = true;
            if (flag != "") Scenes.Set(bg.layers[0], flag, true);
        });
        // One frame at y 0 first, so the layer takes its start position before the camera moves.
        Frames(1);
        cam.position = new Vector3(0f, cameraY, -10f);
        Frames(1);

        Assert.Equal(expectedY, sky.position.y, 0.0001f);
    }

    [Fact]
    public void ReinitializeWarnsOrFindsTheCameraAndPutsLayersBack()
    {
        Transform sky = null;
        ParallaxBackground bg = null;
        Load(() => bg = Background(sky = new GameObject("Sky").transform, 0f));
        Frames(1);
        // Without a camera, Reinitialize warns. Once a camera exists it is found, and moving that
        // camera to x 4 shifts the speed 0.5 layer to 2.
        Assert.Contains("Warning: [ParallaxBackground] Reinitialize: no camera", Log(bg.Reinitialize));

        Transform cam = Camera(0f).transform;
        bg.Reinitialize();
        cam.position = new Vector3(4f, 0f, -10f);
        Frames(1);
        Assert.Equal(2f, sky.position.x);

        // A further Reinitialize puts the layer back at its start x of 0.
        bg.Reinitialize();
        Assert.Equal(0f, sky.position.x);
    }

    /// <summary>
    /// The cross is three lines each of length size, reaching 0.25 each way from (1, 2, 0) along x,
    /// y and z. The sphere and cube record the size, with the centre as both points.
    /// </summary>
    [Theory]
    [InlineData(TransformGizmo.GizmoShape.Sphere, "WireSphere 0.5 (1.00, 2.00, 0.00) (1.00, 2.00, 0.00)")]
    [InlineData(TransformGizmo.GizmoShape.Cube, "WireCube 0.5 (1.00, 2.00, 0.00) (1.00, 2.00, 0.00)")]
    [InlineData(TransformGizmo.GizmoShape.Cross, "Line 0 (0.75, 2.00, 0.00) (1.25, 2.00, 0.00)|Line 0 (1.00, 1.75, 0.00) (1.00, 2.25, 0.00)|Line 0 (1.00, 2.00, -0.25) (1.00, 2.00, 0.25)")]
    public void TransformGizmoDrawsItsShapeInItsColour(TransformGizmo.GizmoShape shape, string drawn)
    {
        Load(() =>
        {
            var gizmo = At(1f, 2f).gameObject.AddComponent<TransformGizmo>();
            gizmo.shape = shape;
            gizmo.size = 0.5f;
            gizmo.color = Color.cyan;
        });
        Host.DrawGizmos();

        Assert.Equal(drawn, string.Join("|", Gizmos.Drawn.Select(d => $"{d.shape} {d.size} {d.from} {d.to}")));
        Assert.All(Gizmos.Drawn, d => Assert.Equal(Color.cyan, d.color));
    }

    [Fact]
    public void PalettePresetValuesTakeAndBlendEveryField()
    {
        var preset = ScriptableObject.CreateInstance<PalettePreset>();
        var fields = typeof(PalettePreset.PresetValues).GetFields();
        // Sets the first seven PresetValues fields, by name, to 1 through 7 on the preset.
        // Blending halfway from Neutral, which equals default, gives 0.5 through 3.5.
        for (int i = 0; i < 7; i++) typeof(PalettePreset).GetField(fields[i].Name).SetValue(preset, i + 1f);
        object half = PalettePreset.PresetValues.Lerp(PalettePreset.Neutral().GetValues(), preset.GetValues(), 0.5f);

        Assert.Equal(new[] { 0.5f, 1f, 1.5f, 2f, 2.5f, 3f, 3.5f }, fields.Select(f => (float)f.GetValue(half)));
        Assert.Equal(default, PalettePreset.Neutral().GetValues());
    }

    [Fact]
    public void GameFlagsReadOnlyFlagsSetTrueUntilReset()
    {
        GameFlags.Reset();
        GameFlags.Set("met_boss");
        GameFlags.Set("opened_gate", false);

        // Set with false counts as unset, and unknown or empty names read false.
        Assert.Equal(new[] { true, false, false, false }, new[] { "met_boss", "opened_gate", "unknown", "" }.Select(GameFlags.IsSet));
        GameFlags.Reset();
        Assert.False(GameFlags.IsSet("met_boss"));
    }

    private static void Run(float seconds)
    {
        Host.Press(Key.D);
        Seconds(seconds);
        Host.Release(Key.D);
    }

    private static void Level()
    {
        Scenes.Solid("Ground", new Vector2(20f, -0.5f), new Vector2(60f, 1f));
        Scenes.Player(new Vector2(0f, 0.5f));
    }

    /// <summary>
    /// A bare transform at (x, y, 0), used as a follow target or a wall.
    /// </summary>
    private static Transform At(float x, float y)
        => new GameObject("Target") { transform = { position = new Vector3(x, y, 0f) } }.transform;

    private static GameObject Camera(float y)
    {
        // Tagged MainCamera so Camera.main finds it; it starts at z -10.
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.transform.position = new Vector3(0f, y, -10f);
        cam.AddComponent<UnityEngine.Camera>();
        return cam;
    }

    private static ParallaxBackground Background(Transform layer, float speedY, Transform cam = null)
    {
        var bg = new GameObject("Background").AddComponent<ParallaxBackground>();
        // cam may be null, leaving the background without a camera until Reinitialize finds one,
        // as the Reinitialize test shows.
        bg.cameraTarget = cam;
        bg.layers = new[] { new ParallaxLayer { layerTransform = layer, speedX = 0.5f, speedY = speedY } };
        return bg;
    }
}
