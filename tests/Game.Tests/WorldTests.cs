/*
 * Exercises the world's foes, hazards, checkpoints and boss ending by building a small scene in
 * the setup passed to Load, then stepping the game with Frames and Seconds before asserting on
 * health, animator flags, positions, visibility and Time.timeScale. Input comes from Press and
 * Click, and MoveTo teleports the player. The private helpers at the end build the shared layout:
 * an 80-unit ground under a player standing at y 0.5, with triggers, enemies, a boss and hazards
 * placed around the origin. The hitbox offsets chosen in Enemy and Boss decide whether an attack
 * lands on the player.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using Object = UnityEngine.Object;

public class WorldTests : GameTest
{
    [Fact]
    public void EnemyStrikesAPlayerInRangeEveryCooldown()
    {
        PlayerHealth ph = null;
        EnemyAI enemy = null;
        // The enemy stands at x 0.75, close enough to attack, and its hitbox is offset by -0.75 so
        // it sits on the player at x 0.
        Load(() => { ph = Player(); enemy = Enemy(0.75f); });
        Animator anim = enemy.GetComponent<Animator>();

        Frames(2);
        // After two frames the first attack has fired and landed once, taking health from 100 to
        // 90. The hitbox is closed again within 0.2 s.
        Assert.True(anim.GetBool("Attack"));
        Assert.Equal(90f, ph.CurrentHealth);
        Seconds(0.2f);
        Assert.False(enemy.hitbox.activeSelf);

        // Resetting the trigger means a later true reading can only come from a new attack.
        // Nothing fires by about 0.8 s after the first strike, and one does by about 1 s, taking
        // health to 80.
        anim.ResetTrigger("Attack");
        Seconds(0.6f);
        Assert.False(anim.GetBool("Attack"));
        Seconds(0.2f);
        Assert.True(anim.GetBool("Attack"));
        Assert.Equal(80f, ph.CurrentHealth);

        // After 30 damage the enemy neither triggers Attack nor opens its hitbox for 1.2 s, so
        // health stays at 80.
        enemy.TakeDamage(30f);
        anim.ResetTrigger("Attack");
        Seconds(1.2f);
        Assert.False(anim.GetBool("Attack") || enemy.hitbox.activeSelf);
        Assert.Equal(80f, ph.CurrentHealth);
    }

    [Fact]
    public void EnemyIsKnockedBackBySwordHitsAndDies()
    {
        EnemyAI enemy = null;
        // Speed 0 keeps the enemy at x 2, so only the sword's knockback can move it.
        Load(() => { Player(); enemy = Enemy(2f); enemy.speed = 0f; });
        Frames(2);

        Press(Key.J);
        // The first J hit pushes the enemy away from the player at 5 units per second along x
        // without killing it.
        Assert.Equal(new Vector2(5f, 0f), enemy.GetComponent<Rigidbody2D>().linearVelocity);
        Assert.False(enemy.GetComponent<Animator>().GetBool("Dead"));
        Frames(1);
        Press(Key.J);
        Assert.True(enemy.GetComponent<Animator>().GetBool("Dead"));
        Assert.False(enemy.GetComponent<Collider2D>().enabled);
        // Unity's bool conversion of a destroyed object is false, so the enemy is removed between
        // 1.4 and 1.5 s after the killing blow.
        Seconds(1.4f);
        Assert.True(enemy);
        Seconds(0.1f);
        Assert.False(enemy);
    }

    [Fact]
    public void EnemyChasesAtOneAndAHalfSpeedWithinDetectionRange()
    {
        EnemyAI enemy = null;
        Load(() => { Player(); enemy = Enemy(3f); });

        Frames(30);
        // Starting at x 3, the enemy covers 1.5 units toward the player in 30 frames and flips to
        // face left.
        Assert.Equal(1.5f, enemy.transform.position.x, 0.01f);
        Assert.Equal(-1f, enemy.transform.localScale.x);
    }

    [Theory]
    [InlineData(typeof(EnemyPatrol), 3f)]
    [InlineData(typeof(EnemyAI), 3f)]
    [InlineData(typeof(BossAI), 4f)]
    public void PatrolWalksMoveDistanceEachWayAndTurns(Type patrol, float distance)
    {
        Transform enemy = null;
        // With the player at -20, well away, each walker patrols from the origin.
        Load(() => { Player(-20f); enemy = new GameObject("Walker", patrol).transform; });

        // At 2 units per second a walker reaches +distance after distance/2 seconds and has
        // already turned left. For BossAI that is x 4 after 2 s, then x -4 facing right after a
        // further 4.1 s to cover 8 units.
        Seconds(distance / 2f);
        Assert.Equal(-1f, enemy.localScale.x);
        Assert.Equal(distance, enemy.position.x, 0.05f);
        Seconds(distance + 0.1f);
        Assert.Equal(1f, enemy.localScale.x);
        Assert.Equal(-distance, enemy.position.x, 0.2f);
    }

    [Theory]
    [InlineData(typeof(EnemyAI))]
    [InlineData(typeof(BossAI))]
    public void AFoeChasedPastItsPatrolWalksBackOnceThePlayerIsGone(Type foe)
    {
        Transform player = null, enemy = null;
        // Starting at -3, the player is chased. Moving them to -6 drags the foe past x -4, and
        // then sending them to -40 loses it.
        Load(() => { player = Player(-3f).transform; enemy = new GameObject("Walker", foe).transform; });
        Seconds(1f);
        MoveTo(player, -6f);
        Seconds(1f);
        float chasedTo = enemy.position.x;
        MoveTo(player, -40f);
        Seconds(1f);
        // Within a second of losing the player, the foe has walked back more than 1.5 units to the
        // right and faces right.
        Assert.True(chasedTo < -4f && enemy.position.x > chasedTo + 1.5f);
        Assert.Equal(1f, enemy.localScale.x);
    }

    [Fact]
    public void StaticEnemyHurtsOnTouchAndWhileTouching()
    {
        PlayerHealth ph = null;
        // The 2×2 spike trigger covers the player at the origin.
        Load(() => { ph = Player(); Around("Spikes").AddComponent<StaticEnemy>(); });

        Frames(2);
        // Contact costs 20 at once, nothing more by 0.4 s, and another 20 by 0.6 s while the
        // player still touches.
        Assert.Equal(80f, ph.CurrentHealth);
        Seconds(0.4f);
        Assert.Equal(80f, ph.CurrentHealth);
        Seconds(0.2f);
        Assert.Equal(60f, ph.CurrentHealth);
    }

    [Fact]
    public void InstantKillKillsThroughInvincibilityOnASolidMadeTrigger()
    {
        PlayerHealth ph = null;
        Collider2D pit = null;
        // The pit's collider is made solid, and the player takes 10 damage just before the first
        // frame.
        Load(() => { ph = Player(); pit = Hazard(KillOnTouch.DamageMode.InstantKill).GetComponent<Collider2D>(); pit.isTrigger = false; });
        ph.TakeDamage(10f);

        Frames(2);
        // After two frames the collider is a trigger again and the player is dead despite the
        // earlier hit.
        Assert.Equal((true, true), (pit.isTrigger, ph.IsDead));
    }

    /// <summary>
    /// Each row gives the health at entry, after 1 s inside, and straight after re-entering.
    /// One-time damage hits 20 only on each entry. Damage over time with damageOnEnter adds 20 per
    /// 1 s interval to the entry hit. Without damageOnEnter, only the interval hit lands, and
    /// re-entry costs nothing within two frames.
    /// </summary>
    [Theory]
    [InlineData(KillOnTouch.DamageMode.OneTimeDamage, true, 80f, 80f, 60f)]
    [InlineData(KillOnTouch.DamageMode.DamageOverTime, true, 80f, 60f, 40f)]
    [InlineData(KillOnTouch.DamageMode.DamageOverTime, false, 100f, 80f, 80f)]
    public void HazardHitsOnEntryOrEachIntervalInsideOnly(KillOnTouch.DamageMode mode, bool onEnter, float atEntry, float after1s, float atReentry)
    {
        PlayerHealth ph = null;
        Load(() =>
        {
            ph = Player();
            KillOnTouch hazard = Hazard(mode);
            hazard.damageInterval = 1f;
            hazard.damageOnEnter = onEnter;
        });

        Frames(2);
        Assert.Equal(atEntry, ph.CurrentHealth);
        Seconds(1f);
        Assert.Equal(after1s, ph.CurrentHealth);
        // At x 5 the player is outside the hazard, and health must not change during 2 s there.
        MoveTo(ph.transform, 5f);
        Seconds(2f);
        Assert.Equal(after1s, ph.CurrentHealth);
        MoveTo(ph.transform, 0f);
        Assert.Equal(atReentry, ph.CurrentHealth);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void HazardPlaysItsSoundAndEffect(bool ownSource)
    {
        // A one-sample clip is enough to identify which AudioSource played the hit sound.
        AudioClip clip = AudioClip.Create("Hit", 1, 1, 44100, false);
        Load(() =>
        {
            Player();
            KillOnTouch hazard = Hazard(KillOnTouch.DamageMode.OneTimeDamage);
            if (ownSource) hazard.gameObject.AddComponent<AudioSource>();
            hazard.hitSound = clip;
            hazard.hitVFXPrefab = new GameObject("Spark");
        });

        Frames(2);
        // With its own source, the hazard plays the clip there. Without one, it lands on Unity's
        // temporary "One shot audio" object.
        Assert.Equal(ownSource ? "Hazard" : "One shot audio", Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None).Single(a => a.OneShots.Contains(clip) || a.clip == clip).name);
        Assert.Contains(Object.FindObjectsByType<Transform>(FindObjectsSortMode.None), t => t.name == "Spark(Clone)");
    }

    [Fact]
    public void BossHitsByEachAttackAndDiesToTheSwordIntoItsDeathScreen()
    {
        PlayerHealth ph = null;
        BossAI boss = null;
        Load(() =>
        {
            ph = Player();
            boss = Boss(1f);
            // The death screen is attached as a fresh object so the test can watch it become
            // active.
            boss.deathScreen = new GameObject("BossDeathScreen").AddComponent<BossDeathScreen>();
            // Raising the player's sword damage to 150 lets a single J press kill the boss.
            ph.GetComponent<PlayerAttack>().attackDamage = 150f;
        });
        Animator anim = boss.GetComponent<Animator>();

        Frames(2);
        Assert.True(anim.GetBool("Attack1"));
        // The hitbox events are invoked directly rather than through animation. Hitbox1 costs 15
        // (100 to 85) and Hitbox2 costs 25 (85 to 60).
        boss.EnableHitbox1();
        Frames(2);
        Assert.Equal(85f, ph.CurrentHealth);
        boss.DisableHitbox1();
        Seconds(0.5f);
        boss.EnableHitbox2();
        Frames(2);
        Assert.Equal(60f, ph.CurrentHealth);

        Seconds(0.3f);
        Press(Key.J);
        // Death sets IsDead, disables the body collider and closes hitbox2 at once.
        Assert.Equal((true, false, false), (anim.GetBool("IsDead"), boss.GetComponent<Collider2D>().enabled, boss.hitbox2.activeSelf));
        Seconds(0.3f);
        // Within 0.3 s of dying, the boss has moved from x 1 to about 2.2.
        Assert.Equal(2.2f, boss.transform.position.x, 0.05f);
        Seconds(1.2f);
        // Time.timeScale is restored here because the death screen leaves it at 0, and the boss
        // must be gone within the following 10 frames.
        Assert.Equal((true, 0f), (boss.deathScreen.gameObject.activeSelf, Time.timeScale));
        Time.timeScale = 1f;
        Frames(10);
        Assert.False(boss);
    }

    [Theory]
    [InlineData(74f, 2, 0, -0.55f)]
    [InlineData(75f, 3, 2, -1.17f)]
    public void BossPhaseTwoAtThresholdAddsAttack2AndQuickens(float damage, int attack1s, int attack2s, float chasedTo)
    {
        GameObject player = null;
        BossAI boss = null;
        Load(() => { player = Player().gameObject; boss = Boss(1f); });
        Animator anim = boss.GetComponent<Animator>();
        // Took reads and clears a trigger so each firing is counted in only one frame.
        int Took(string trigger)
        {
            int set = anim.GetBool(trigger) ? 1 : 0;
            anim.ResetTrigger(trigger);
            return set;
        }

        Frames(1);
        boss.TakeDamage(damage);
        int a1 = Took("Attack1"), a2 = 0;
        for (int i = 0; i < 138; i++)
        {
            Frames(1);
            a1 += Took("Attack1");
            a2 += Took("Attack2");
        }
        Assert.Equal((attack1s, attack2s), (a1, a2));
        player.transform.position = new Vector3(-5f, 0.5f, 0f);
        Frames(31);
        Assert.Equal(chasedTo, boss.transform.position.x, 0.02f);
    }

    [Fact]
    public void GoodChoiceResumesAndTheAltarShowsTheGoodEndingOnce()
    {
        BossDialogueUI ui = null;
        Load(() => ui = Dialogue());
        Transform player = GameObject.FindWithTag("Player").transform;

        Frames(2);
        // Entering the boss room trigger opens the dialogue and sets the time scale to 0.
        Assert.Equal((true, 0f), (ui.bossDialoguePanel.activeSelf, Time.timeScale));
        Click("Good");
        Assert.Equal((false, 1f, true), (ui.bossDialoguePanel.activeSelf, Time.timeScale, ui.altarPrompt.activeSelf));

        // Leaving and re-entering the room after choosing must not reopen the dialogue.
        MoveTo(player, 5f);
        MoveTo(player, 0f);
        Assert.False(ui.bossDialoguePanel.activeSelf);
        MoveTo(player, 5f);
        // Pressing E at the altar (x 5) swaps the prompt for the good ending, sets the boss
        // animator's death flag and sets the time scale to 0 again.
        Press(Key.E);
        Assert.Equal((false, true, true, 0f), (ui.altarPrompt.activeSelf, ui.goodEndingPanel.activeSelf, ui.bossAnimator.GetBool("death"), Time.timeScale));
        ui.goodEndingPanel.SetActive(false);
        Frames(1);
        // Once the panel is closed, a second E at the altar leaves the good ending hidden.
        Press(Key.E);
        Assert.False(ui.goodEndingPanel.activeSelf);
    }

    [Fact]
    public void EvilChoiceShowsTheEvilEndingAtOnce()
    {
        BossDialogueUI ui = null;
        Load(() => ui = Dialogue());

        Frames(2);
        Click("Evil");
        Assert.Equal((false, true, 0f), (ui.bossDialoguePanel.activeSelf, ui.evilEndingPanel.activeSelf, Time.timeScale));
    }

    [Fact]
    public void DeathInThePitRespawnsAtTheTouchedCheckpointEvenWhilePaused()
    {
        Load(Scenes.Level1);
        PlayerHealth ph = Object.FindFirstObjectByType<PlayerHealth>();
        Checkpoint checkpoint = Object.FindFirstObjectByType<Checkpoint>();
        DeathManager death = Object.FindFirstObjectByType<DeathManager>();

        // Touching the checkpoint at x 6 plays its activation clip as a one-shot.
        MoveTo(ph.transform, 6f);
        Assert.Contains(checkpoint.activationSound, checkpoint.GetComponent<AudioSource>().OneShots);
        // The pit lies at x 31.5, and the death UI is showing 1.5 s after falling in.
        MoveTo(ph.transform, 31.5f);
        Seconds(1.5f);
        Assert.True(death.deathUI.activeSelf);
        // Escape is pressed while dead, yet the fade still reaches full alpha and respawn follows.
        Press(Key.Escape);
        Seconds(0.5f);
        Assert.Equal((1f, true), (death.fadeImage.color.a, ph.IsDead));
        // The loop waits up to 120 frames for the respawn to finish.
        for (int i = 0; i < 120 && ph.IsDead; i++) Frames(1);
        // Respawn lands at (6, 1, 0) with full health and hides the death UI. The fade is clear
        // again 0.7 s later.
        Assert.Equal((new Vector3(6f, 1f, 0f), 100f, false), (ph.transform.position, ph.CurrentHealth, death.deathUI.activeSelf));
        Seconds(0.7f);
        Assert.Equal(0f, death.fadeImage.color.a);
    }

    [Fact]
    public void CheckpointsActivateInTurnAndOneOfLowerPriorityIsIgnored()
    {
        Checkpoint[] points = null;
        Load(() =>
        {
            Player();
            points = new[] { 3f, 6f, 9f }.Select((x, i) =>
            {
                Checkpoint point = Scenes.Trigger("Checkpoint", new Vector2(x, 0.5f), Vector2.one).AddComponent<Checkpoint>();
                // The middle checkpoint at x 6 gets priority 2 and the others priority 1.
                point.priority = i == 1 ? 2 : 1;
                point.activeVisual = new GameObject("Lit");
                point.inactiveVisual = new GameObject("Unlit");
                return point;
            }).ToArray();
            new GameObject("Checkpoints").AddComponent<CheckpointManager>();
        });
        Transform player = GameObject.FindWithTag("Player").transform;
        bool[] Lit() => points.Select(p => p.activeVisual.activeSelf && !p.inactiveVisual.activeSelf).ToArray();

        MoveTo(player, 3f);
        Assert.Equal(new[] { true, false, false }, Lit());
        MoveTo(player, 6f);
        Assert.Equal(new[] { false, true, false }, Lit());
        MoveTo(player, 9f);
        // Reaching x 9 leaves the priority-2 checkpoint lit and the respawn point at its spot.
        Assert.Equal(new[] { false, true, false }, Lit());
        Assert.Equal(new Vector3(6f, 1f, 0f), CheckpointManager.Instance.RespawnPosition);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void DeathWithoutACheckpointOrRestartReloadsTheScene(bool restart)
    {
        Load(Scenes.Level1);
        PlayerHealth ph = Object.FindFirstObjectByType<PlayerHealth>();

        // When restart is true, a checkpoint is touched first, so only clicking Restart can bring
        // the player back to x 0.
        if (restart) MoveTo(ph.transform, 6f);
        MoveTo(ph.transform, 31.5f);
        Seconds(1.5f);
        if (restart) Click("Restart");
        Seconds(2f);
        PlayerHealth fresh = Object.FindFirstObjectByType<PlayerHealth>();
        // Either way, a reloaded scene has a fresh player at x 0 with 100 health.
        Assert.Equal((0f, 100f), (fresh.transform.position.x, fresh.CurrentHealth));
    }

    private static PlayerHealth Player(float x = 0f)
    {
        // The ground's top is at y 0 and spans x -40 to 40, so every test position stays above it.
        Scenes.Solid("Ground", new Vector2(0f, -0.5f), new Vector2(80f, 1f));
        return Scenes.Player(new Vector2(x, 0.5f)).GetComponent<PlayerHealth>();
    }

    /// <summary>
    /// The 2×2 trigger centred at (0, 0.5) covers x -1 to 1. It holds a player at 0 but not one
    /// moved to 5.
    /// </summary>
    private static GameObject Around(string name) => Scenes.Trigger(name, new Vector2(0f, 0.5f), new Vector2(2f, 2f));

    private static void MoveTo(Transform player, float x)
    {
        // MoveTo teleports to y 1, just above the standing height, then runs two frames so enter
        // and exit contacts register before the next assert.
        player.position = new Vector3(x, 1f, 0f);
        Frames(2);
    }

    /// <summary>
    /// Builds the dialogue canvas with its four panels and the Good and Evil buttons wired to
    /// ChooseGood and ChooseEvil. It also places the boss-room trigger over the player and the
    /// altar at x 5.
    /// </summary>
    private static BossDialogueUI Dialogue()
    {
        Player();
        var ui = new GameObject("Canvas").AddComponent<BossDialogueUI>();
        ui.bossDialoguePanel = Scenes.Panel(ui.transform, "BossDialogue");
        ui.goodEndingPanel = Scenes.Panel(ui.transform, "GoodEnding");
        ui.evilEndingPanel = Scenes.Panel(ui.transform, "EvilEnding");
        ui.altarPrompt = Scenes.Panel(ui.transform, "AltarPrompt");
        ui.bossAnimator = new GameObject("Boss").AddComponent<Animator>();
        Scenes.Button(ui.bossDialoguePanel.transform, "Good", ui.ChooseGood);
        Scenes.Button(ui.bossDialoguePanel.transform, "Evil", ui.ChooseEvil);
        Around("BossRoom").AddComponent<BossDialogue>().bossDialoguePanel = ui.bossDialoguePanel;
        AltarInteract altar = Scenes.Trigger("Altar", new Vector2(5f, 0.5f), Vector2.one).AddComponent<AltarInteract>();
        altar.bossDialogueUI = ui;
        altar.altarPrompt = ui.altarPrompt;
        return ui;
    }

    // Its hitbox sits on the player's spot: its knockback moves nobody.
    private static EnemyAI Enemy(float x)
    {
        GameObject enemy = Scenes.Trigger("Enemy", new Vector2(x, 0.5f), Vector2.one);
        enemy.AddComponent<Animator>();
        enemy.AddComponent<Rigidbody2D>().gravityScale = 0f;
        EnemyAI ai = enemy.AddComponent<EnemyAI>();
        // A local offset of -x puts the hitbox at world x 0, the player's spot.
        ai.hitbox = Child(enemy, "EnemyHitbox", -x);
        ai.hitbox.AddComponent<EnemyHitbox>();
        return ai;
    }

    // Its hitboxes sit in front of it: on the player's spot once it faces the player.
    private static BossAI Boss(float x)
    {
        GameObject boss = Scenes.Trigger("Boss", new Vector2(x, 0.5f), Vector2.one);
        boss.AddComponent<Animator>();
        BossAI ai = boss.AddComponent<BossAI>();
        ai.hitbox1 = Child(boss, "Hitbox1", 1f);
        ai.hitbox1.AddComponent<BossHitbox>();
        ai.hitbox2 = Child(boss, "Hitbox2", 1f);
        ai.hitbox2.AddComponent<BossHitbox>().isAttack2 = true;
        return ai;
    }

    private static GameObject Child(GameObject parent, string name, float x)
    {
        GameObject child = Scenes.Trigger(name, Vector2.zero, Vector2.one);
        // The local position is set after parenting so the offset is measured from the parent.
        child.transform.SetParent(parent.transform);
        child.transform.localPosition = new Vector3(x, 0f, 0f);
        return child;
    }

    private static KillOnTouch Hazard(KillOnTouch.DamageMode mode)
    {
        // The hazard covers the origin, so the player starts inside it.
        KillOnTouch hazard = Around("Hazard").AddComponent<KillOnTouch>();
        hazard.mode = mode;
        return hazard;
    }
}
