/*
 * Tests for zones, zone audio and tile colliders. A zone is a ZoneData asset holding a name, an
 * optional ParallaxBackground and audio tracks, and it is entered by moving a body tagged Player
 * into a 10 x 4 ZoneTrigger box. ZoneManager writes the name to its text and plays the tracks on
 * AudioSources on its own object, which Channels reads back as clip:volume:playing. The tile tests
 * place Tile assets on a tilemap under a Grid whose TilesetBoxColliderGenerator is set up by Map,
 * then read the generated colliders through Shape's centre-and-size text.
 */
using System.Linq;
using Camera;
using Tilemap;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.StandIn;
using UnityEngine.Tilemaps;
using Xunit;
using Zones;
using Tiles = UnityEngine.Tilemaps.Tilemap;

public class ToolTests : GameTest
{
    [Fact]
    public void WalkingIntoAZoneShowsItsNameAndFadesItsTrackIn()
    {
        ZoneManager manager = null;
        Load(() =>
        {
            Scenes.Solid("Ground", new Vector2(5f, -0.5f), new Vector2(20f, 1f));
            Scenes.Player(new Vector2(0f, 0.5f));
            manager = Manager();
            // The trigger spans x 1 to 11, so a short walk right from x 0 enters it, leaving both
            // the name fade and the 0.5 s track fade partway done.
            Area(Zone("Forest", null, Track("Birds", 0.8f, 0.5f)), 6f, 2f);
        });
        Host.Press(Key.D);
        Seconds(0.25f);
        Host.Release(Key.D);
        TextMeshProUGUI text = manager.zoneNameText;
        Assert.Equal("Forest", text.text);
        Assert.InRange(text.color.a, 0.1f, 0.9f);
        Assert.InRange(manager.GetComponent<AudioSource>().volume, 0.1f, 0.7f);

        // After a further second the name is fully shown and Birds plays at its full 0.8. 3.5 s
        // later the name has faded out again.
        Seconds(1f);
        Assert.Equal(1f, text.color.a);
        Assert.Equal("Birds:0.8:True", Channels(manager));
        Seconds(3.5f);
        Assert.Equal(0f, text.color.a);
    }

    [Fact]
    public void ZonesCrossFadeChannelsAndReinitializeOnlyANewParallax()
    {
        ZoneManager manager = null;
        Transform player = null, cam = null, sky = null;
        Load(() =>
        {
            manager = Manager();
            player = Body(0f, 0f);
            cam = new GameObject("Main Camera", typeof(UnityEngine.Camera)) { tag = "MainCamera" }.transform;
            sky = new GameObject("Sky").transform;
            var bg = new GameObject("Background").AddComponent<ParallaxBackground>();
            bg.layers = new[] { new ParallaxLayer { layerTransform = sky, speedX = 0.5f } };
            // The same ZoneData backs the areas at 0 and 12, and its two tracks take two channels.
            ZoneData first = Zone("First", bg, Track("A", 0.8f, 0.5f), Track("B", 0.5f, 0.5f));
            Area(first, 0f, 0f);
            Area(first, 12f, 0f);
            Area(Zone("Second", bg, Track("C", 1f, 0.5f)), 24f, 0f);
        });
        Seconds(1f);
        Assert.Equal("A:0.8:True B:0.5:True", Channels(manager));
        cam.position = new Vector3(2f, 0f, 0f);
        Frames(1);
        // The layer moves at speedX 0.5, so a camera at x 2 puts the sky at 1.
        Assert.Equal(1f, sky.position.x);

        player.position = new Vector3(12f, 0f, 0f);
        Frames(2);
        // The name text stays at full alpha, so entering a second area of the same zone starts no
        // new fade.
        Assert.Equal(1f, manager.zoneNameText.color.a);

        player.position = new Vector3(24f, 0f, 0f);
        Seconds(2f);
        // Zone C's single track takes the first channel at volume 1, while B fades to 0 and stops.
        // The sky staying at 1 shows the shared background was not reinitialized.
        Assert.Equal("C:1:True B:0:False", Channels(manager));
        Assert.Equal(1f, sky.position.x);
    }

    /// <summary>
    /// The cave spans x 0 to 10 and y 0 to 4. The expected volumes fit 0.8 scaled by the distance
    /// to the nearest edge over two units: 1 unit from the left or top gives 0.4, and 0.5 from the
    /// right or bottom gives 0.2.
    /// </summary>
    [Theory]
    [InlineData(1f, 2f, 0.4f)]
    [InlineData(9.5f, 2f, 0.2f)]
    [InlineData(5f, 0.5f, 0.2f)]
    [InlineData(5f, 3f, 0.4f)]
    public void EdgeFalloffQuietsTheTrackNearEachEdgeUntilExit(float x, float y, float volume)
    {
        ZoneManager manager = null;
        Transform player = null;
        Load(() =>
        {
            manager = Manager();
            player = Body(x, y);
            ZoneAudioTrack track = Track("Drips", 0.8f, 0f);
            track.edgeFalloff = new EdgeVolumeFalloff { leftEnabled = true, rightEnabled = true, topEnabled = true, bottomEnabled = true };
            Area(Zone("Cave", null, track), 5f, 2f);
        });
        Frames(2);
        AudioSource channel = manager.GetComponent<AudioSource>();
        Assert.Equal(volume, channel.volume, 0.0001f);

        // Leaving the zone keeps the last falloff volume. Back at the centre, at least 2 units
        // from every edge, the track returns to its full 0.8.
        player.position = new Vector3(5f, 10f, 0f);
        Frames(2);
        Assert.Equal(volume, channel.volume, 0.0001f);

        player.position = new Vector3(5f, 2f, 0f);
        Frames(2);
        Assert.Equal(0.8f, channel.volume, 0.0001f);
    }

    [Fact]
    public void AZoneEnteredWithoutBoundsKeepsItsFalloffTrackFull()
    {
        ZoneManager manager = null;
        // The body is assigned as playerTransform directly and EnterZone is called with no
        // ZoneTrigger. With no bounds to measure an edge against, the left falloff leaves the
        // volume at 0.8.
        Load(() => (manager = Manager()).playerTransform = Body(1f, 2f));
        ZoneAudioTrack track = Track("Drips", 0.8f, 0f);
        track.edgeFalloff.leftEnabled = true;
        manager.EnterZone(Zone("Cave", null, track));
        Frames(2);
        Assert.Equal(0.8f, manager.GetComponent<AudioSource>().volume);
    }

    [Fact]
    public void TileCollidersMergeIntoBoxesThePlayerLandsOn()
    {
        Tiles map = null;
        Transform player = null;
        Load(() =>
        {
            map = Map();
            Tile full = Tile(16, null);
            // A floor row from x -2 to 9 at y -1, and a wall column at x -2 from y 0 to 2.
            for (int x = -2; x < 10; x++) map.SetTile(new Vector3Int(x, -1, 0), full);
            for (int y = 0; y < 3; y++) map.SetTile(new Vector3Int(-2, y, 0), full);
            player = Scenes.Player(new Vector2(0f, 2f)).transform;
        });
        Seconds(1f);

        Transform host = map.transform.parent.Find("_Colliders_Ground");
        Assert.Equal(RigidbodyType2D.Static, host.GetComponent<Rigidbody2D>().bodyType);
        Assert.NotNull(host.GetComponent<CompositeCollider2D>());
        // The row is 12 tiles centred at (4, -0.5), shrunk 0.001 on each side to 11.998 x 0.998.
        // The column is 3 tiles centred at (-1.5, 1.5), giving 0.998 x 2.998. The player dropped
        // from y 2 comes to rest at 0.5.
        Assert.Equal(new[] { "BoxCollider2D 4,-0.5 11.998x0.998", "BoxCollider2D -1.5,1.5 0.998x2.998" }, host.GetComponents<BoxCollider2D>().Select(Shape));
        Assert.Equal(0.5f, player.position.y, 0.01f);
    }

    /// <summary>
    /// A shrink of 0.01 per side makes a full tile 0.98. A 16 x 4 sprite at 16 pixels per unit is
    /// 0.25 tall, or 0.23 after shrinking. The rectangle 0 -1 4 -1 4 1 0 1 covers x 0 to 0.5, so
    /// its box centres at 0.75 with width 0.48. A triangle or trapezoid stays a polygon, reported
    /// by its 1 x 0.25 bounds.
    /// </summary>
    [Theory]
    [InlineData(0, null, "BoxCollider2D 0.5,0.5 0.98x0.98")]
    [InlineData(4, null, "BoxCollider2D 0.5,0.5 0.98x0.23")]
    [InlineData(4, "0 -1 4 -1 4 1 0 1", "BoxCollider2D 0.75,0.5 0.48x0.23", 0f)]
    [InlineData(4, "-4 -1 4 -1 4 1", "PolygonCollider2D 0.5,0.5 1x0.25")]
    [InlineData(4, "-4 -1 4 -1 2 1 -2 1", "PolygonCollider2D 0.5,0.5 1x0.25")]
    public void SubTileCollidersTakeTheSpritesShape(int height, string eighths, string shape, float pivotY = 0.5f)
    {
        Load(() => Map(shrink: 0.01f).SetTile(new Vector3Int(0, 0, 0), Tile(height, eighths, pivotY)));

        Assert.Equal(shape, Shape(Object.FindObjectsByType<Collider2D>(FindObjectsSortMode.None).Single(c => !(c is CompositeCollider2D))));
    }

    /// <summary>
    /// The added config has no tilemap and only warns. Generating again leaves the Ground tilemap
    /// plus one collider host under the grid, so the first host was replaced. Water is built-in
    /// layer 4, and an unknown layer name gives 0.
    /// </summary>
    [Theory]
    [InlineData("Water", 4)]
    [InlineData("NoSuchLayer", 0)]
    public void GeneratingAgainReplacesCollidersAndSkipsAMissingTilemap(string layer, int expected)
    {
        Tiles map = null;
        TilesetBoxColliderGenerator generator = null;
        string log = Log(() => Load(() =>
        {
            map = Map(layer, 0f);
            map.SetTile(new Vector3Int(0, 0, 0), Tile(0, null));
            generator = map.GetComponentInParent<TilesetBoxColliderGenerator>();
            generator.tilemapLayers.Add(new TilemapColliderConfig());
        }));
        generator.GenerateAllColliders();
        Frames(1);

        Assert.Contains("Warning: [TilesetBoxColliderGenerator] Layer has no Tilemap", log);
        Assert.Equal(2, map.transform.parent.childCount);
        Assert.Equal(expected, map.transform.parent.Find("_Colliders_Ground").gameObject.layer);
    }

    private static ZoneManager Manager()
    {
        // The text is where the manager writes the zone name, and the tests read its alpha.
        var manager = new GameObject("Zones").AddComponent<ZoneManager>();
        manager.zoneNameText = new GameObject("ZoneName").AddComponent<TextMeshProUGUI>();
        return manager;
    }

    private static Transform Body(float x, float y)
    {
        // Kinematic so gravity leaves it where the test puts it; tests move it by setting its
        // position.
        var body = new GameObject("Player", typeof(BoxCollider2D), typeof(Rigidbody2D)) { tag = "Player" };
        body.transform.position = new Vector3(x, y, 0f);
        body.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        return body.transform;
    }

    private static ZoneData Zone(string name, ParallaxBackground bg, params ZoneAudioTrack[] tracks)
    {
        var zone = ScriptableObject.CreateInstance<ZoneData>();
        zone.zoneName = name;
        zone.parallaxBackground = bg;
        zone.audioTracks = tracks;
        return zone;
    }

    /// <summary>
    /// A one-sample, one-channel clip whose name is the only thing read back.
    /// </summary>
    private static ZoneAudioTrack Track(string clip, float volume, float fade)
        => new ZoneAudioTrack { clip = AudioClip.Create(clip, 1, 1, 44100, false), volume = volume, fadeDuration = fade };

    /// <summary>
    /// The trigger is named after the zone, 10 x 4, and centred at (x, y).
    /// </summary>
    private static void Area(ZoneData zone, float x, float y)
        => Scenes.Trigger(zone.zoneName, new Vector2(x, y), new Vector2(10f, 4f)).AddComponent<ZoneTrigger>().zone = zone;

    private static string Channels(ZoneManager manager)
        => string.Join(" ", manager.GetComponents<AudioSource>().Select(s => $"{s.clip.name}:{s.volume}:{s.isPlaying}"));

    /// <summary>
    /// Bounds are rounded to three decimals, so the shrink values show directly.
    /// </summary>
    private static string Shape(Collider2D c)
        => $"{c.GetType().Name} {c.bounds.center.x:0.###},{c.bounds.center.y:0.###} {c.bounds.size.x:0.###}x{c.bounds.size.y:0.###}";

    private static Tiles Map(string layer = "Default", float shrink = 0.001f)
    {
        var grid = new GameObject("Grid");
        var map = new GameObject("Ground").AddComponent<Tiles>();
        map.transform.SetParent(grid.transform);
        grid.AddComponent<TilesetBoxColliderGenerator>().tilemapLayers.Add(new TilemapColliderConfig { tilemap = map, colliderLayer = layer, edgeShrink = shrink });
        return map;
    }

    private static Tile Tile(int height, string eighths, float pivotY = 0.5f)
    {
        var tile = ScriptableObject.CreateInstance<Tile>();
        // Only a positive height gets a 16-pixel-wide sprite at 16 pixels per unit; height 0
        // leaves the tile without a sprite, which the tests expect to give a full tile.
        if (height > 0) tile.sprite = Sprite.Create(new Texture2D(16, height), new Rect(0f, 0f, 16f, height), new Vector2(0.5f, pivotY), 16f);
        if (eighths == null) return tile;
        // Each number is in eighths of a unit, and pairs form x, y points. The override needs the
        // sprite, so an eighths list is only passed with a height above 0.
        float[] p = eighths.Split(' ').Select(s => int.Parse(s) / 8f).ToArray();
        tile.sprite.OverridePhysicsShape(new[] { Enumerable.Range(0, p.Length / 2).Select(i => new Vector2(p[2 * i], p[2 * i + 1])).ToArray() });
        return tile;
    }
}
