/*
 * Drives the player through small test levels to check movement, jumps, crouching, falls, combat,
 * health, pickups, abilities, ladders and towers. Level builds a 100-unit-wide ground whose top is
 * at y 0, puts the player on it at y 0.5 with any extra objects, then runs two frames so
 * everything has started. Helpers look the player up by tag on each call, so they keep working
 * after a scene reload, and Host.Press without a release holds a key across later frames. Foe
 * makes a trigger enemy with an Animator and a kinematic body and sets its maxHealth by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class PlayerTests : GameTest
{
    private static void Level(float x = 0f, float y = 0.5f, Action extra = null)
    {
        Load(() =>
        {
            Scenes.Solid("Ground", new Vector2(0f, -0.5f), new Vector2(100f, 1f));
            Scenes.Player(new Vector2(x, y));
            extra?.Invoke();
        });
        Frames(2);
    }

    private static T P<T>() => GameObject.FindWithTag("Player").GetComponent<T>();

    private static Vector2 V => P<Rigidbody2D>().linearVelocity;

    private static Vector3 Pos => P<Transform>().position;

    private static void Hold(Key key, int frames)
    {
        Host.Press(key);
        Frames(frames);
        Host.Release(key);
    }

    /// <summary>
    /// Stops when done turns true or after 600 frames, which is ten seconds at 60 a second. It
    /// never fails by itself, so the asserts that follow catch a condition that never arrived.
    /// </summary>
    private static void Until(Func<bool> done)
    {
        for (int i = 0; i < 600 && !done(); i++) Host.Frame();
    }

    /// <summary>
    /// A bare marker object at the point, used as a ladder end, a tower top or a damage source.
    /// </summary>
    private static Transform At(float x, float y) => new GameObject("Point") { transform = { position = new Vector3(x, y, 0f) } }.transform;

    private static T Foe<T>(float x, float health) where T : MonoBehaviour
    {
        GameObject go = Scenes.Trigger(typeof(T).Name, new Vector2(x, 0.5f), Vector2.one);
        go.AddComponent<Animator>();
        go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        T foe = go.AddComponent<T>();
        Scenes.Set(foe, "maxHealth", health);
        return foe;
    }

    private static bool Anim(Component c, string name) => c.GetComponent<Animator>().GetBool(name);

    [Theory]
    [InlineData(50.6f, true)]
    [InlineData(51.5f, false)]
    public void RunTurnsAndJumpsJustAfterRunningOffALedge(float x, bool jumps)
    {
        // The ground ends at x 50, so a player starting at 48 who turns back to the right runs off
        // the ledge.
        Level(x: 48f);
        Hold(Key.A, 10);
        // -7 is the full running speed to the left, reached within ten frames.
        Assert.Equal(-7f, V.x);
        Assert.True(Pos.x < 48f && P<Transform>().localScale.x < 0f);
        Host.Press(Key.D);
        // D stays held. At 50.6 the body's left edge is only 0.1 past the ledge and a jump is
        // still allowed; at 51.5 it is a full unit past and Space does nothing. 14 is the jump
        // speed.
        Until(() => Pos.x > x);
        Assert.True(P<Transform>().localScale.x > 0f);
        Press(Key.Space);
        Assert.Equal(jumps, V.y == 14f);
        Assert.Equal(jumps, Anim(P<Transform>(), "Jump"));
    }

    [Theory]
    [InlineData(true, 2.35f)]
    [InlineData(false, 1.85f)]
    public void LettingGoOfSpaceEarlyJumpsLower(bool hold, float peak)
    {
        Level();
        Host.Press(Key.Space);
        Frames(1);
        // Letting go after one frame cuts the jump, so the peak is about 1.85 instead of 2.35.
        if (!hold) Host.Release(Key.Space);
        float top = 0f;
        for (int i = 0; i < 90; i++)
        {
            Host.Frame();
            // top tracks the highest rise of the feet above the resting height of 0.5 over 90
            // frames.
            top = Math.Max(top, Pos.y - 0.5f);
        }
        Assert.InRange(top, peak - 0.1f, peak + 0.1f);
        // Landing from either peak costs no health.
        Assert.Equal(100f, P<PlayerHealth>().CurrentHealth);
    }

    [Theory]
    [InlineData(1f, true)]
    [InlineData(2.5f, false)]
    public void SpaceJustBeforeLandingJumpsOnLanding(float height, bool jumps)
    {
        Level();
        Press(Key.Space);
        // This waits until the player is falling with its centre below height. At 1 the feet are
        // half a unit above the ground and the early press still counts on landing; at 2.5 they
        // are two units up and the press is lost.
        Until(() => V.y < 0f && Pos.y < height);
        Press(Key.Space);
        Frames(30);
        // Being above 1 after 30 frames means a second jump has started.
        Assert.Equal(jumps, Pos.y > 1f);
    }

    /// <summary>
    /// Records each callback in order, so the test can check which events the controller sends and
    /// in what sequence.
    /// </summary>
    private class Recorder : IPlayerModule
    {
        public readonly List<string> Heard = new List<string>();

        public void OnPlayerLand() => Heard.Add("land");
        public void OnPlayerJump() => Heard.Add("jump");
        public void OnPlayerAttack() => Heard.Add("attack");
        public void OnPlayerDamaged() => Heard.Add("damaged");
    }

    [Fact]
    public void ARegisteredModuleIsToldOfJumpLandingAttackAndDamage()
    {
        Level();
        var module = new Recorder();
        P<PlayerController2D>().RegisterModule(module);
        Press(Key.Space);
        Seconds(1f);
        Press(Key.J);
        P<PlayerHealth>().TakeDamage(10f);
        // Seconds(1f) is long enough to land from the jump, so land falls between jump and attack.
        Assert.Equal(new[] { "jump", "land", "attack", "damaged" }, module.Heard);
    }

    [Fact]
    public void RunningIntoAWallInTheAirGivesNoSidewaysSpeed()
    {
        // The wall's left face is at x 0.55, which is 0.05 to the right of the player's side at
        // 0.5.
        Level(extra: () => Scenes.Solid("Wall", new Vector2(1.05f, 5f), new Vector2(1f, 10f)));
        Press(Key.Space);
        Frames(3);
        Hold(Key.D, 20);
        // x stays at 0 to four places, so holding D against the wall in the air gives no movement,
        // not even across the small gap.
        Assert.Equal(0f, Pos.x, 4);
    }

    [Theory]
    [InlineData("hurt")]
    [InlineData("dead")]
    [InlineData("reviving")]
    public void InputIsIgnoredWhileHurtDeadOrReviving(string state)
    {
        EnemyAI enemy = null;
        // The attack test shows that a swing reaches the boss at 2.3, so this enemy at 1.5 is in
        // reach and a J that was not ignored would set its Hit flag.
        Level(extra: () => enemy = Foe<EnemyAI>(1.5f, 30f));
        var health = P<PlayerHealth>();
        // In the hurt case the damage comes from a point to the player's left.
        if (state == "hurt") health.TakeDamage(10f, At(-1f, 0.5f));
        else health.InstantKill();
        if (state == "reviving") health.Respawn();
        Host.Press(Key.A);
        Host.Press(Key.J);
        Frames(3);
        // Facing stays right even with A held, so the turn was ignored as well.
        Assert.True(P<Transform>().localScale.x > 0f);
        Assert.False(Anim(enemy, "Hit"));
    }

    [Fact]
    public void HoldingSCrouchesSlowsAndBlocksTheJump()
    {
        Level();
        var box = P<BoxCollider2D>();
        Host.Press(Key.S);
        Host.Press(Key.D);
        Frames(5);
        // The crouched box is half height, and the offset lowers its centre by 0.25, so its bottom
        // stays at the feet.
        Assert.Equal(new Vector2(1f, 0.5f), box.size);
        Assert.Equal(new Vector2(0f, -0.25f), box.offset);
        // 2.8 is 0.4 of the running speed of 7.
        Assert.Equal(2.8f, V.x, 4);
        Press(Key.Space);
        // Space while crouched leaves the vertical speed at 0.
        Assert.Equal(0f, V.y);
        Host.Release(Key.S);
        Frames(2);
        Assert.Equal(Vector2.one, box.size);
        Assert.Equal(Vector2.zero, box.offset);
    }

    [Fact]
    public void SOnAOneWayPlatformDropsThroughItThenItHoldsFromAboveOnly()
    {
        // The platform's top is at 2.1, so a player centred at 2.6 stands on it.
        Level(y: 2.6f, extra: () =>
        {
            GameObject platform = Scenes.Solid("OneWay", new Vector2(0f, 2f), new Vector2(3f, 0.2f));
            platform.AddComponent<PlatformEffector2D>();
            platform.AddComponent<OneWayPlatform>();
        });
        Frames(10);
        Assert.Equal(2.6f, Pos.y, 3);
        Press(Key.S);
        Seconds(1f);
        // After S the player has fallen through the platform to the ground.
        Assert.Equal(0.5f, Pos.y, 3);
        // The held jump from the ground rises about 2.35, above the platform's top at 2.1. The
        // player passes up through the platform and ends standing on it.
        Hold(Key.Space, 180);
        Assert.Equal(2.6f, Pos.y, 3);
    }

    [Theory]
    [InlineData(2f, 0f, 100f)]
    [InlineData(7.75f, 0f, 76f)]
    [InlineData(7.75f, 10f, 90f)]
    [InlineData(2f, 0f, 100f, -10f)]
    public void LandingAfterALongFallCostsHealth(float fall, float max, float health, float ground = 0f)
    {
        // The low platform's top is at ground, and the player starts fall units above it. The last
        // case starts below the main ground at y -7.5 and lands at -10, so the cost depends on the
        // height fallen, not on where the landing is.
        Level(y: ground + 0.5f + fall, extra: () => Scenes.Solid("Low", new Vector2(0f, ground - 0.5f), new Vector2(4f, 1f)));
        P<PlayerController2D>().fallDamageMax = max;
        Seconds(2f);
        // A 2-unit fall is free. A 7.75-unit fall costs 24 with fallDamageMax 0, but only 10 with
        // fallDamageMax 10.
        Assert.Equal(health, P<PlayerHealth>().CurrentHealth);
    }

    [Fact]
    public void HoppingAfterRidingDownOnTheGroundCostsNoHealth()
    {
        Transform lift = null;
        // The lift's top is at 10, right under the player's feet.
        Level(y: 10.5f, extra: () => lift = Scenes.Solid("Lift", new Vector2(0f, 9.5f), new Vector2(4f, 1f)).transform);
        for (int i = 0; i < 300; i++)
        {
            // Lowering the lift by 0.02 each frame for 300 frames carries the player down 6 units.
            lift.position -= Vector3.up * 0.02f;
            Host.Frame();
        }
        Press(Key.Space);
        Seconds(1f);
        // Neither the ride down nor the hop after it costs health.
        Assert.Equal(100f, P<PlayerHealth>().CurrentHealth);
    }

    [Fact]
    public void JumpPadLaunchesAFallingPlayerAndTheLandingIsFree()
    {
        GameObject pad = null;
        Level(y: 3f, extra: () =>
        {
            // The pad fills 0 to 0.5 above the ground, under a player dropped from y 3.
            pad = Scenes.Trigger("Pad", new Vector2(0f, 0.25f), new Vector2(1f, 0.5f));
            pad.AddComponent<Animator>();
            pad.AddComponent<JumpPad>();
        });
        Until(() => V.y > 0f);
        // A falling player is launched at 22, against 14 for a normal jump.
        Assert.Equal(22f, V.y);
        Assert.True(Anim(pad.transform, "Bounce"));
        Hold(Key.D, 150);
        // After landing back on the ground, the player has lost no health despite the high launch.
        Assert.Equal(0.5f, Pos.y, 3);
        Assert.Equal(100f, P<PlayerHealth>().CurrentHealth);
    }

    [Fact]
    public void JumpPadLeavesARisingPlayerAlone()
    {
        GameObject pad = null;
        Level(extra: () =>
        {
            // This pad spans 1.25 to 1.75, right in the path of a normal jump.
            pad = Scenes.Trigger("Pad", new Vector2(0f, 1.5f), new Vector2(1f, 0.5f));
            pad.AddComponent<Animator>();
            pad.AddComponent<JumpPad>();
        });
        Host.Press(Key.Space);
        Until(() => Pos.y > 2.3f);
        // The player is still below the jump speed of 14 on the way up, so the pad added nothing.
        Assert.True(V.y < 14f);
        Assert.False(Anim(pad.transform, "Bounce"));
    }

    [Fact]
    public void JHitsEachEnemyAndBossInRangeOncePerPress()
    {
        EnemyAI near = null, far = null;
        BossAI boss = null;
        Level(extra: () =>
        {
            // near gets a second trigger, Part, as a child, so a single swing overlaps it twice.
            near = Foe<EnemyAI>(0.3f, 40f);
            Scenes.Trigger("Part", new Vector2(0.3f, 1f), Vector2.one).transform.SetParent(near.transform);
            far = Foe<EnemyAI>(4f, 40f);
            boss = Foe<BossAI>(2.3f, 20f);
        });
        Press(Key.J);
        // One hit kills the boss with 20 health but not near with 40, so a hit does at least 20
        // and less than 40. If Part had counted as a second hit, near would already be dead.
        Assert.True(Anim(near, "Hit") && Anim(boss, "IsDead"));
        // far at x 4 is out of reach.
        Assert.False(Anim(near, "Dead") || Anim(far, "Hit"));
        Assert.True(near.GetComponent<Rigidbody2D>().linearVelocity.x < 0f);
        // The extra frame with J up separates the two presses.
        Frames(1);
        Press(Key.J);
        // The second press's hit brings near's total to at least 40.
        Assert.True(Anim(near, "Dead"));
    }

    [Fact]
    public void SpikesHurtAndKnockBackThenInvincibilityThenHealUpToMax()
    {
        Level(extra: () => Scenes.Trigger("Spikes", new Vector2(1.5f, 0.5f), new Vector2(0.5f, 1f)).AddComponent<KillOnTouch>());
        var health = P<PlayerHealth>();
        Host.Press(Key.D);
        Until(() => health.CurrentHealth < 100f);
        // Touching the spikes costs 20, pushes the player back to the left and plays Damage.
        Assert.Equal(80f, health.CurrentHealth);
        Assert.True(V.x < 0f && Anim(health, "Damage"));
        health.TakeDamage(20f);
        // Damage inside the invincibility window is ignored.
        Assert.Equal(80f, health.CurrentHealth);
        // Once invincibilityDuration has run out, the same hit lands.
        Seconds(health.invincibilityDuration);
        health.TakeDamage(20f);
        Assert.Equal(60f, health.CurrentHealth);
        health.Heal(50f);
        // Healing 50 from 60 stops at the maximum of 100.
        Assert.Equal(100f, health.CurrentHealth);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void DeathStopsTimeOrCallsTheDeathManager(bool manager)
    {
        GameObject deathUI = null;
        Level(extra: () =>
        {
            // Only the manager case gets a DeathManager, with a panel as its death UI. Otherwise
            // deathUI stays null.
            if (manager) new GameObject("Death").AddComponent<DeathManager>().deathUI = deathUI = Scenes.Panel(null, "DeathPanel");
        });
        var health = P<PlayerHealth>();
        if (manager) health.InstantKill();
        else health.TakeDamage(100f);
        Assert.True(health.IsDead && Anim(health, "Die") && Anim(health, "IsDead"));
        health.TakeDamage(10f);
        health.Heal(10f);
        // Once the player is dead, neither damage nor healing changes health.
        Assert.Equal(0f, health.CurrentHealth);
        Frames(5);
        // Time is not frozen straight away.
        Assert.Equal(1f, Time.timeScale);
        Seconds(health.deathFreezeDelay);
        // After deathFreezeDelay, time stops when there is no DeathManager. With one, time keeps
        // running and the death panel is shown instead.
        Assert.Equal(manager ? 1f : 0f, Time.timeScale);
        Assert.Equal(manager, deathUI != null && deathUI.activeSelf);
    }

    [Fact]
    public void FlowersArePickedUpShownAndUsedWithFToHeal()
    {
        FlowerUI ui = null;
        GameObject flower = null;
        Level(extra: () =>
        {
            flower = Scenes.Trigger("Flower", new Vector2(2f, 0.5f), new Vector2(0.5f, 0.5f));
            flower.AddComponent<FlowerPickup>();
            ui = new GameObject("Canvas").AddComponent<FlowerUI>();
            ui.flowerIcon = new GameObject("Icon").AddComponent<Image>();
            ui.counterText = new GameObject("Count").AddComponent<TextMeshProUGUI>();
        });
        // Twenty frames of running reach the flower at x 2.
        Hold(Key.D, 20);
        // The test uses == rather than Assert.Null because a destroyed Unity object equals null
        // only through UnityEngine.Object's operator.
        Assert.True(flower == null);
        Assert.Equal("1/5", ui.counterText.text);
        // The icon is fully opaque while a flower is held, and it fades to 0.3 alpha when none is
        // left.
        Assert.Equal(1f, ui.flowerIcon.color.a);
        var health = P<PlayerHealth>();
        health.TakeDamage(50f);
        Frames(2);
        Press(Key.F);
        // F uses one flower to heal 25, raising health from 50 to 75.
        Assert.Equal(75f, health.CurrentHealth);
        Assert.Equal("0/5", ui.counterText.text);
        Assert.Equal(0.3f, ui.flowerIcon.color.a, 4);
        Frames(1);
        Press(Key.F);
        // With no flowers left, F heals nothing.
        Assert.Equal(75f, health.CurrentHealth);
    }

    [Fact]
    public void AFullInventoryLeavesTheFlower()
    {
        Level(extra: () =>
        {
            Scenes.Trigger("Flower", new Vector2(2f, 0.5f), new Vector2(0.5f, 0.5f)).AddComponent<FlowerPickup>();
            Scenes.Trigger("Flower", new Vector2(4f, 0.5f), new Vector2(0.5f, 0.5f)).AddComponent<FlowerPickup>();
        });
        // With room for only one flower, the second flower is left in the scene.
        P<FlowerInventory>().maxFlowers = 1;
        Hold(Key.D, 50);
        Assert.Equal(1, P<FlowerInventory>().CurrentFlowers);
        Assert.Single(UnityEngine.Object.FindObjectsByType<FlowerPickup>(FindObjectsSortMode.None));
    }

    [Fact]
    public void HealthSpriteAndBarFollowTheHealthRatio()
    {
        HealthUI ui = null;
        RectTransform fill = null;
        Level(extra: () =>
        {
            ui = new GameObject("Canvas").AddComponent<HealthUI>();
            ui.healthBarImage = new GameObject("Health").AddComponent<Image>();
            ui.healthSprites = Enumerable.Range(0, 5).Select(i => Scenes.BlankSprite()).ToArray();
            fill = (RectTransform)new GameObject("Fill", typeof(RectTransform)).transform;
            new GameObject("Bar").AddComponent<HPBar>().fillImage = fill;
        });
        // 60 damage leaves 40 of 100. That picks the fourth of the five sprites and sets the bar's
        // right offset to -138.
        P<PlayerHealth>().TakeDamage(60f);
        Assert.Same(ui.healthSprites[3], ui.healthBarImage.sprite);
        Assert.Equal(-138f, fill.offsetMax.x, 3);
    }

    [Fact]
    public void HeartsShowTheSpriteForTheHpClamped()
    {
        // No level is loaded here; HeartsUI is driven directly.
        var hearts = new GameObject("Hearts", typeof(Image)).AddComponent<HeartsUI>();
        hearts.hpSprites = Enumerable.Range(0, 3).Select(i => Scenes.BlankSprite()).ToArray();
        // HP 7 is beyond the three sprites, so it is clamped to the last one.
        hearts.SetHP(7);
        Assert.Same(hearts.hpSprites[2], hearts.image.sprite);
    }

    [Theory]
    [InlineData("Double Jump", 7f, true)]
    [InlineData("Speed Boost", 11.2f, false)]
    public void ECrystalPanelGrantsTheChosenAbility(string choice, float speed, bool doubleJump)
    {
        GameObject panel = null, crystal = null;
        Level(extra: () =>
        {
            panel = Scenes.Panel(new GameObject("Canvas").transform, "AbilityPanel");
            var ui = panel.AddComponent<AbilityCrystalUI>();
            Scenes.Button(panel.transform, "Double Jump", ui.ChooseDoubleJump);
            Scenes.Button(panel.transform, "Speed Boost", ui.ChooseSpeedBoost);
            crystal = Scenes.Trigger("Crystal", new Vector2(3f, 0.5f), Vector2.one);
            crystal.AddComponent<AbilityCrystal>().abilityUI = panel;
        });
        // E pressed away from the crystal at x 3 opens nothing.
        Press(Key.E);
        Assert.False(panel.activeSelf);
        // Twenty-five frames of D bring the player to the crystal.
        Hold(Key.D, 25);
        Press(Key.E);
        Assert.True(panel.activeSelf);
        // The open panel pauses the game.
        Assert.Equal(0f, Time.timeScale);
        Click(choice);
        Frames(1);
        Assert.False(panel.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        // The crystal is destroyed once a choice is made.
        Assert.True(crystal == null);
        Hold(Key.D, 5);
        // Speed Boost raises the run from 7 to 11.2, which is 1.6 times as fast.
        Assert.Equal(speed, V.x, 4);
        Press(Key.Space);
        // 1.5 seconds lets the first jump land, so the next Space is a jump from the ground and
        // the one ten frames later comes in the air. Only a double jump gives that last press the
        // full 14.
        Seconds(1.5f);
        Press(Key.Space);
        Frames(10);
        Press(Key.Space);
        Assert.Equal(doubleJump, V.y == 14f);
    }

    private static LadderTraversal Ladder(LadderTraversal.TraversalMode mode)
    {
        // The ledge's top is at y 6, and the ladder trigger spans 0 to 6 around the player. Its
        // ends are the standing point at 0.5 and a point above the ledge.
        Scenes.Solid("Ledge", new Vector2(0f, 5.5f), new Vector2(2f, 1f));
        LadderTraversal ladder = Scenes.Trigger("Ladder", new Vector2(0f, 3f), new Vector2(0.5f, 6f)).AddComponent<LadderTraversal>();
        ladder.pointA = At(0f, 0.5f);
        ladder.pointB = At(0f, 6.4f);
        ladder.traversalMode = mode;
        return ladder;
    }

    [Theory]
    [InlineData(LadderTraversal.TraversalMode.Instant)]
    [InlineData(LadderTraversal.TraversalMode.Smooth)]
    public void EOnALadderTakesThePlayerToTheFarEnd(LadderTraversal.TraversalMode mode)
    {
        LadderTraversal ladder = null;
        Level(extra: () => ladder = Ladder(mode));
        bool smooth = mode == LadderTraversal.TraversalMode.Smooth;
        Press(Key.E);
        // Instant mode moves the player at once. Smooth mode has not moved the player yet and has
        // disabled the controller for the climb.
        Assert.Equal(smooth ? 0.5f : 6.5f, Pos.y, 1);
        Assert.Equal(smooth, !P<PlayerController2D>().enabled);
        Frames(30);
        // 31 frames have passed, the press frame plus 30 more, of a climb treated as 48 frames.
        // The expected height is the start plus the 6-unit rise scaled by travelCurve at that
        // fraction.
        if (smooth) Assert.Equal(0.5f + 6f * ladder.travelCurve.Evaluate(31f / 48f), Pos.y, 3);
        // In Smooth mode this E comes mid-climb. Either way the player ends on the ledge with
        // control restored.
        Press(Key.E);
        Seconds(1f);
        Assert.Equal(6.5f, Pos.y, 3);
        Assert.True(P<PlayerController2D>().enabled);
    }

    [Fact]
    public void ASceneLoadMidClimbLeavesTheLaddersFree()
    {
        Level(extra: () => Ladder(LadderTraversal.TraversalMode.Smooth));
        Press(Key.E);
        // The scene reloads while the climb is unfinished. Three frames later a new E must still
        // climb the whole way, so the ladder is not left busy.
        SceneManager.LoadScene("Test");
        Frames(3);
        Press(Key.E);
        Seconds(1f);
        Assert.Equal(6.5f, Pos.y, 3);
    }

    [Fact]
    public void ALadderWithAMissingPointWarnsAndStays()
    {
        // Only pointA is set.
        Level(extra: () => Scenes.Trigger("Ladder", new Vector2(0f, 3f), new Vector2(0.5f, 6f)).AddComponent<LadderTraversal>().pointA = At(0f, 0.5f));
        // The warning is printed on the E press, and the player is not moved.
        Assert.Contains("missing pointA or pointB", Log(() => Press(Key.E)));
        Assert.Equal(0.5f, Pos.y, 3);
    }

    [Theory]
    [InlineData(1.5f, true)]
    [InlineData(3f, false)]
    public void TowerPromptAndEWorkOnlyWithinItsRadius(float distance, bool near)
    {
        GameObject prompt = null;
        Level(extra: () =>
        {
            var tower = new GameObject("Tower").AddComponent<TowerInteract>();
            // The tower stands distance units to the player's right.
            tower.transform.position = new Vector3(distance, 0.5f, 0f);
            tower.topOfTower = At(0f, 20f);
            tower.promptUI = prompt = new GameObject("Prompt");
        });
        // Within 1.5 the prompt shows and E sends the player to the tower top at y 20. At 3
        // neither happens.
        Assert.Equal(near, prompt.activeSelf);
        Press(Key.E);
        Assert.Equal(near, Pos.y > 10f);
    }
}
