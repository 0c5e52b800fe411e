/*
 * Checks the day/night swap end to end through TimeManager. Each test loads a scene, usually one
 * built by hand with Clock and Map, then presses T and runs frames. Seconds(1f) runs 61 frames,
 * which covers one full transition. The tests cover the crystal that grants the swap in the first
 * place, the tilemaps, colliders, sprites and extra behaviours that flip with each state, and the
 * palette material that blends during a transition. They also check the error each piece logs when
 * no TimeManager exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Xunit;

public class DayNightTests : GameTest
{
    [Fact]
    public void CrystalGrantsTheSwapThenTSwapsDayAndNight()
    {
        Load(Scenes.Level1);
        TimeManager time = TimeManager.Instance;
        TimeSwapCrystal crystal = UnityEngine.Object.FindFirstObjectByType<TimeSwapCrystal>();
        var progress = new List<float>();
        int switches = 0;
        // The lists record every progress value and each finished switch, so the later asserts can
        // count and order them.
        time.OnTransitionProgress += progress.Add;
        time.OnTimeSwitched += _ => switches++;

        Press(Key.T);
        Seconds(1.1f);
        // Before the crystal is used, T starts no transition, so no progress event fires in 1.1
        // seconds.
        Assert.Empty(progress);
        // Placing the player on the crystal and then giving it two frames lets its trigger see the
        // player before E is pressed.
        GameObject.FindWithTag("Player").transform.position = crystal.transform.position;
        Frames(2);
        Press(Key.E);
        // While the ability panel is open, the game is paused with timeScale 0.
        Assert.Equal((true, 0f), (crystal.abilityUI.activeSelf, Time.timeScale));
        Click("Grant");
        Frames(1);
        // (bool)crystal is false once the crystal object has been destroyed after granting.
        Assert.Equal((false, 1f, false), (crystal.abilityUI.activeSelf, Time.timeScale, (bool)crystal));

        Press(Key.T);
        Frames(1);
        // This second T comes one frame into the transition. Ending with Night and a single switch
        // shows that it was ignored rather than queued.
        Press(Key.T);
        Seconds(1f);
        Assert.Equal((TimeManager.TimeState.Night, 1), (time.CurrentState, switches));
        // About one progress value per frame over the one-second transition at 60 frames a second,
        // and the next line checks that the values only rise.
        Assert.InRange(progress.Count, 59, 61);
        Assert.Equal(progress.OrderBy(p => p), progress);
        Press(Key.T);
        Seconds(1.1f);
        // A third T, pressed after the first transition has ended, swaps back to day.
        Assert.Equal((TimeManager.TimeState.Day, 2), (time.CurrentState, switches));
    }

    [Fact]
    public void EachSwapTurnsTheWorldToNightAndBack()
    {
        // The locals are filled inside the build action, so Is can check the same objects after
        // the scene loads.
        TilemapRenderer dayMap = null, nightMap = null;
        AudioSource dayExtra = null;
        var changer = new GameObject[2];
        EnemyDayNightSwap enemy = null;
        ArtifactUI artifact = null;
        Load(() =>
        {
            Clock();
            dayMap = Map(TimeTilemapToggleAll.ActiveWhen.Day);
            nightMap = Map(TimeTilemapToggleAll.ActiveWhen.Night);
            dayExtra = dayMap.gameObject.AddComponent<AudioSource>();
            // The AudioSource is registered as an extra behaviour, so it must turn on and off with
            // the day map.
            Scenes.Set(dayMap.GetComponent<TimeTilemapToggleAll>(), "extraBehavioursToToggle", new Behaviour[] { dayExtra });
            var walls = new GameObject("Walls").AddComponent<TimeColliderChanger>();
            walls.dayGameObjects.Add(changer[0] = new GameObject("DayWall"));
            walls.nightGameObjects.Add(changer[1] = new GameObject("NightWall"));
            enemy = new GameObject("Enemy").AddComponent<EnemyDayNightSwap>();
            enemy.daySprite = new GameObject("DayEnemy");
            enemy.nightSprite = new GameObject("NightEnemy");
            artifact = new GameObject("Artifact").AddComponent<ArtifactUI>();
            artifact.artifactImage = artifact.gameObject.AddComponent<Image>();
            artifact.daySprite = Scenes.BlankSprite();
            artifact.nightSprite = Scenes.BlankSprite();
        });
        // Is checks that every day piece is on exactly when it is day and every night piece
        // exactly when it is night, and that the artifact shows the matching sprite.
        void Is(bool night)
        {
            bool[] dayOn = { dayMap.enabled, dayMap.GetComponent<Collider2D>().enabled, dayExtra.enabled, changer[0].activeSelf, enemy.daySprite.activeSelf };
            bool[] nightOn = { nightMap.enabled, nightMap.GetComponent<Collider2D>().enabled, changer[1].activeSelf, enemy.nightSprite.activeSelf };
            Assert.All(dayOn, on => Assert.Equal(!night, on));
            Assert.All(nightOn, on => Assert.Equal(night, on));
            Assert.Same(night ? artifact.nightSprite : artifact.daySprite, artifact.artifactImage.sprite);
        }

        // Two frames let the components read the starting state, which is day.
        Frames(2);
        Is(false);
        Press(Key.T);
        Seconds(1.1f);
        Is(true);
        Press(Key.T);
        Seconds(1.1f);
        Is(false);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void PaletteSwapFillsItsOwnMaterialAndFollowsTheTransition(bool tilemap)
    {
        var shared = new Material(Shader.Find("Palette"));
        TimePaletteSwap swap = null;
        Load(() =>
        {
            Clock();
            var go = new GameObject("Lamp");
            Renderer renderer = tilemap ? go.AddComponent<TilemapRenderer>() : go.AddComponent<SpriteRenderer>();
            renderer.sharedMaterial = shared;
            swap = go.AddComponent<TimePaletteSwap>();
            swap.dayPalette = new Texture2D(16, 1);
            swap.nightPalette = new Texture2D(16, 1);
            swap.nightSprite = Scenes.BlankSprite();
            swap.transitionMode = TimePaletteSwap.TransitionMode.NoisySplitV;
            swap.noiseScale = 8f;
            swap.dayList.Add(go.AddComponent<AudioSource>());
            swap.nightRendererList.Add(new GameObject("Moon").AddComponent<SpriteRenderer>());
        });
        // Day behaviours are on only at 0 and night renderers only at 1, while _IsNight carries
        // the value itself.
        void Is(float night)
        {
            Assert.Equal(night, swap.GetComponent<Renderer>().material.GetFloat("_IsNight"));
            Assert.Equal(night == 0f, swap.dayList[0].enabled);
            Assert.Equal(night == 1f, swap.nightRendererList[0].enabled);
        }

        Frames(1);
        Material material = swap.GetComponent<Renderer>().material;
        // The renderer must hold its own material instance, so writing _IsNight cannot reach other
        // users of the shared material.
        Assert.NotSame(shared, material);
        Assert.Same(swap.nightPalette, material.GetTexture("_NightPalette"));
        Assert.Same(swap.dayPalette, material.GetTexture("_DayPalette"));
        // 16 matches the width of the 16-by-1 palette textures, and _NoiseScale copies noiseScale.
        Assert.Equal((16f, 2, 8f), (material.GetFloat("_PaletteSize"), material.GetInt("_TransitionMode"), material.GetFloat("_NoiseScale")));
        // The _SPRITE_SWAP keyword is on only in the SpriteRenderer case, not in the tilemap case.
        Assert.Equal(!tilemap, material.IsKeywordEnabled("_SPRITE_SWAP"));
        Is(0f);
        Press(Key.T);
        Seconds(0.5f);
        // Half a second into the one-second blend, _IsNight sits near the middle.
        Assert.InRange(material.GetFloat("_IsNight"), 0.45f, 0.6f);
        Seconds(0.5f);
        Is(1f);
        Press(Key.T);
        Seconds(1.1f);
        Is(0f);
    }

    [Theory]
    [InlineData(typeof(TimeTilemapToggleAll))]
    [InlineData(typeof(TimeColliderChanger))]
    [InlineData(typeof(TimePaletteSwap))]
    public void WithoutATimeManagerItLogsAnErrorAndTurnsOff(Type type)
    {
        Behaviour piece = null;
        // new GameObject(name, type) adds the component under test to a scene that has no
        // TimeManager.
        Load(() => piece = new GameObject("Piece", type).GetComponent<Behaviour>());

        // Within the first frame, the component prints this error and then disables itself.
        Assert.Contains($"Error: [{type.Name}] TimeManager not found", Log(() => Frames(1)));
        Assert.False(piece.enabled);
    }

    /// <summary>
    /// A TimeManager with canSwap already true, so T works without a crystal.
    /// </summary>
    private static void Clock() => new GameObject("Time").AddComponent<TimeManager>().canSwap = true;

    /// <summary>
    /// A one-unit solid at the origin, with a tilemap renderer and a toggle active on the given
    /// side. Is also reads its Collider2D.
    /// </summary>
    private static TilemapRenderer Map(TimeTilemapToggleAll.ActiveWhen when)
    {
        GameObject map = Scenes.Solid(when + "Map", Vector2.zero, Vector2.one);
        TilemapRenderer renderer = map.AddComponent<TilemapRenderer>();
        map.AddComponent<TimeTilemapToggleAll>().activeWhen = when;
        return renderer;
    }
}
