/*
 * Scripted game sessions check gameplay rules: dynamic difficulty, reloading, door locks, settings
 * input, loading, health display, dialog branches, triangulation, fire modes, cover, aiming speed
 * and what bullets can hit. Most tests build a `Game` from UI and input steps, change `Game.Data`
 * or manager fields directly, run more steps, then assert on the resulting state. The `using`
 * declarations dispose each session when its test ends.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class RuleTests
{
    [Fact]
    public void DynamicDifficultyMovesOneTierAfterTwoWinsOrTwoDeaths()
    {
        using var game = new Game("click New", "wait 5");
        GameManager gm = Game.Manager;
        // Starts a scene change with the given type, lets three frames pass, and returns the enemy
        // health multiplier. It is the probe the whole test uses to read the current difficulty
        // tier.
        float After(int type)
        {
            gm.StartCoroutine(gm.GoToScene("LEVEL TUTORIAL", type));
            game.Run("wait 3");
            return gm.difficulty.enemyHealthMultiplier;
        }
        // Two type-1 changes move the multiplier from 1 to 1.5 after the second. Two type-2
        // changes then move it back down, to 1 and then 0.5.
        Assert.Equal(new[] { 1f, 1.5f, 1f, 0.5f }, new[] { After(1), After(1), After(2), After(2) });
        gm.settings.difficulty = 0;
        // With difficulty set to 0, one more type-2 change must leave the multiplier at the lowest
        // value, 0.5.
        Assert.Equal(0.5f, After(2));
        gm.settings.dynamicDifficulty = false;
        gm.settings.difficulty = 2;
        // The sum must be 3, for example 1.5 from each call, so two type-1 changes with dynamic
        // difficulty off keep the multiplier where the setting puts it.
        Assert.Equal(1.5f, After(1) + After(1) - 1.5f);
        // The type-2 calls at 21 and 23 give three deaths, so the type-1 calls did not add any.
        Assert.Equal(3, Game.Data.deaths);
        gm.settings.dynamicDifficulty = true;
        gm.StartCoroutine(gm.GoToScene("LEVEL ENDLESS"));
        game.Run("wait 3");
        // Damage of 100 in the endless scene, followed by 120 frames, must add exactly one death,
        // raising the count to 4.
        Game.Player.Damage(100);
        game.Run("wait 120");
        Assert.Equal(4, Game.Data.deaths);
    }

    [Fact]
    public void ReloadDiscardsOrLoadsBulletByBullet()
    {
        using var game = new Game("click New", "wait 5");
        Game.Data.gun = 0;
        Game.Data.ammo[0] = 20;
        Game.Data.ammoInClip[0] = 5;
        Game.Manager.difficulty.discardBullets = true;
        // With discarding on, the 5 rounds left in the clip are thrown away and a full clip is
        // taken from the reserve. Here 16 of the 20 reserve rounds go in, leaving 4.
        game.Run("press 2", "press Reload", "wait 70");
        Assert.Equal(new[] { 16, 4 }, new[] { Game.Data.ammoInClip[0], Game.Data.ammo[0] });
        Game.Manager.difficulty.discardBullets = false;
        // Without discarding, a clip of 14 is topped up by 2 from a reserve of 6, giving the same
        // 16 and 4.
        Game.Data.ammoInClip[0] = 14;
        Game.Data.ammo[0] = 6;
        game.Run("press Reload", "wait 70");
        Assert.Equal(new[] { 16, 4 }, new[] { Game.Data.ammoInClip[0], Game.Data.ammo[0] });
        Game.Data.gun = 3;
        Game.Data.ammo[3] = 4;
        Game.Data.ammoInClip[3] = 1;
        // Pressing 1 and then 2 reselects the weapon so that gun 3 is the one in hand before the
        // reload starts.
        game.Run("press 1", "press 2", "press Reload", "wait 35");
        // After 35 frames only one round has gone in (1 to 2), which shows gun 3 loads one bullet
        // at a time.
        Assert.Equal(2, Game.Data.ammoInClip[3]);
        game.Run("wait 100");
        // Given enough time, the remaining 3 reserve rounds all load: the clip reaches 5 and the
        // reserve reaches 0.
        Assert.Equal(new[] { 5, 0 }, new[] { Game.Data.ammoInClip[3], Game.Data.ammo[3] });
        Game.Data.ammo[3] = 10;
        Game.Data.ammoInClip[3] = 2;
        game.Run("wait 60", "press Reload", "wait 200");
        // Starting from 2 in the clip and 10 in reserve, four rounds load, giving 6 and 6.
        Assert.Equal(new[] { 6, 6 }, new[] { Game.Data.ammoInClip[3], Game.Data.ammo[3] });
    }

    [Fact]
    public void DoorRulesForKeysDisabledAndBossDoors()
    {
        using var game = new Game("click New", "wait 5");
        // Three doors from the tutorial scene, looked up by name, each with a different lock rule.
        Door special = Game.Find<Door>("Side Door"), blocked = Game.Find<Door>("Blocked Door"), boss = Game.Find<Door>("Boss Door");
        Game.Data.keys = 1;
        special.Open();
        Assert.False(special.open);
        // An ordinary key does not open the side door. The door's audio source is set to its
        // second sound, the one for being refused.
        Assert.Same(special.sounds[1], special.GetComponent<AudioSource>().clip);
        Game.Data.specialKeys = 1;
        special.Open();
        Assert.True(special.open);
        // Opening the side door takes only the special key; the ordinary key count stays at 1.
        Assert.Equal(new[] { 1, 0 }, new[] { Game.Data.keys, Game.Data.specialKeys });
        // Even with the argument true, the blocked door stays shut and plays its third sound.
        blocked.Open(true);
        Assert.False(blocked.open);
        Assert.Same(blocked.sounds[2], blocked.GetComponent<AudioSource>().clip);
        boss.Open();
        Assert.False(boss.open);
        // The boss door stays shut until the boss has died.
        Game.Find<Boss>().Die();
        boss.Open();
        Assert.True(boss.open);
        Door locked = Game.Find<Door>("Door");
        Enemy grunt = Game.Find<Enemy>();
        grunt.transform.position = new Vector3(26.5f, 0, 0);
        // An enemy moving left from x 26.5 opens the plain "Door" within five frames. The player's
        // key count stays at 1, so the enemy opened it without using a key.
        grunt.GetComponent<Rigidbody2D>().velocity = new Vector2(-10, 0);
        game.Run("wait 5");
        Assert.True(locked.open);
        Assert.Equal(1, Game.Data.keys);
    }

    [Fact]
    public void SettingsTextThatIsNoNumberIsIgnored()
    {
        // The setting is 12 after three typed entries: a valid 12, then "twelve", then a number
        // too large for an int. The two bad entries are both ignored.
        using var game = new Game("click Settings", "type Pixel Light Count 12", "type Pixel Light Count twelve", "type Pixel Light Count 99999999999");
        Assert.Equal(12, Game.Manager.settings.pixelLightCount);
        Assert.Equal(12, QualitySettings.pixelLightCount);
    }

    [Fact]
    public void LoadWithNoSaveStartsANewGame()
    {
        using var game = new Game();
        // The file is named Save.ken.json, while the other tests read saves from Save.ken. The
        // Load button below still has to start a fresh tutorial with no keys.
        File.WriteAllText(game.Folder + "/Save.ken.json", "{\"player\":{\"scene\":\"LEVEL ENDLESS\",\"keys\":4}}");
        game.Run("click Load", "wait 3");
        Assert.Equal("LEVEL TUTORIAL", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(0, Game.Data.keys);
        // A direct Load(true) picks up the written scene and key count. Health, which the JSON
        // leaves out, comes back as 100.
        Game.Manager.Load(true);
        game.Run("wait 3");
        Assert.Equal("LEVEL ENDLESS", Game.Data.scene);
        Assert.Equal(4, Game.Data.keys);
        Assert.Equal(100, Game.Data.health);
    }

    [Fact]
    public void HealthBarStylesAndScreenBlood()
    {
        // Picks the second health bar style and toggles screen blood before starting, so both are
        // in their changed state when play begins.
        using var game = new Game("click Settings", "choose Health 2", "click Show Screen Blood", "click Back", "click New", "wait 5");
        Game.Data.health = 50;
        game.Run("wait 1");
        // With this style both health bars stay hidden, and the damage overlay stays fully
        // transparent even at half health.
        Assert.False(Game.Gui.health.gameObject.activeSelf || Game.Gui.health2.gameObject.activeSelf);
        Assert.Equal(0, Game.Gui.damage.color.a);
        Game.Manager.settings.healthBar = 0;
        game.Run("wait 1");
        // Style 0 shows the first bar with this blue tint when health is 50.
        Assert.Equal(new Color(0.5f, 0.5f, 1), Game.Gui.health.color);
    }

    [Fact]
    public void DialogTakesTheChosenBranchOnce()
    {
        using var game = new Game("click New", "wait 5");
        Game.Teleport(21);
        game.Run("press Use", "wait 200", "press 4", "wait 200");
        Assert.Contains("Speech: I keep this cave.", game.Output);
        // Moving away to x 15 and back to x 21 lets the player start a new conversation with the
        // guide.
        Game.Teleport(15);
        Game.Teleport(21);
        game.Run("press Use", "wait 200", "press 4", "wait 30");
        // This time answer 4 leaves the conversation running, so the talk continues to a second
        // choice.
        Assert.True(Game.Manager.talkingToNpc);
        game.Run("press 2", "wait 200");
        Assert.Contains("Speech: Too bad.", game.Output);
        // Answer 2 gives "Too bad." and costs 5 reputation.
        Assert.Equal(-5, Game.Data.reputation);
        DialogGenerator talk = Game.Find<DialogGenerator>("Guide");
        // After these answers the guide's branch list holds only "Yes" and "Maybe".
        Assert.Equal(new[] { "Yes", "Maybe" }, talk.dialog.branches.Select(b => b.answer));
        Game.Teleport(15);
        Game.Teleport(21);
        game.Run("press Use", "wait 200", "press 1", "wait 200");
        Assert.Contains("Speech: Thank you!", game.Output);
        // Answering 1 gives "Thank you!" and 5 reputation, bringing it from -5 back to 0.
        Assert.Equal(0, Game.Data.reputation);
    }

    [Fact]
    public void TriangulatorWindsClockwiseWhicheverWayThePointsRun()
    {
        // An L shape made from a 2x2 square with one 1x1 corner removed, so its area is 3.
        Vector2[] ell = { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 1), new Vector2(1, 1), new Vector2(1, 2), new Vector2(0, 2) };
        Vector2[] reversed = ell.Reverse().ToArray();
        // Both point orders must give a signed area of -3, meaning clockwise triangles either way.
        Assert.Equal(-3, WorldTests.Area(ell, new Triangulator(ell).Triangulate()), 3);
        Assert.Equal(-3, WorldTests.Area(reversed, new Triangulator(reversed).Triangulate()), 3);
        // Two points form no polygon, so the triangulator returns no indices.
        Assert.Empty(new Triangulator(new[] { Vector2.zero, Vector2.one }).Triangulate());
    }

    [Fact]
    public void SemiAutomaticFiresOncePerPressAutomaticWhileHeld()
    {
        using var game = new Game("click New", "wait 5");
        Game.Data.gun = 0;
        Game.Data.ammoInClip[0] = 10;
        game.Run("press 2", "hold Fire1", "wait 60", "release Fire1");
        // Holding fire for 60 frames with gun 0 uses exactly one round.
        Assert.Equal(9, Game.Data.ammoInClip[0]);
        Game.Data.gun = 5;
        Game.Data.ammoInClip[5] = 10;
        game.Run("press 1", "press 2", "hold Fire1", "wait 60", "release Fire1");
        // The same hold with gun 5 uses four to six rounds, leaving 4 to 6 of the 10.
        Assert.InRange(Game.Data.ammoInClip[5], 4, 6);
    }

    [Fact]
    public void CoverHidesThePlayerFromEnemies()
    {
        using var game = new Game("click New", "wait 5");
        Game.Teleport(22);
        Enemy enemy = Game.Find<Enemy>();
        enemy.transform.position = new Vector3(28, 0, 0);
        game.Run("wait 600");
        // A cooldown still at 0 after 600 frames means the enemy never spotted the player. In
        // Job25 the cooldown climbs to 400 once the enemy sees the player.
        Assert.Equal(0, enemy.cooldown);
    }

    [Fact]
    public void AimingHalvesSpeedWhenTheDifficultySaysSo()
    {
        using var game = new Game("click New", "wait 5");
        Game.Data.gun = 0;
        game.Run("press 2", "axis Horizontal 1", "wait 5");
        Assert.True(Game.Player.aiming);
        // Holding right while aiming gives a speed of 8 by default.
        Assert.Equal(8, Game.Player.GetComponent<Rigidbody2D>().velocity.x);
        Game.Manager.difficulty.aimingSlowsPlayer = true;
        game.Run("wait 2");
        // Once the difficulty flag is set, the same input gives half that speed, 4.
        Assert.Equal(4, Game.Player.GetComponent<Rigidbody2D>().velocity.x);
    }

    [Fact]
    public void BulletsHitBossesDeadBossesEnemyBulletsAndDestroyables()
    {
        using var game = new Game("click New", "wait 5");
        Game.Data.gun = 0;
        Game.Data.ammoInClip[0] = 16;
        game.Run("press 2", "mouse 1920 540", "wait 20");
        // Places a prefab 5 units to the right at height y, fires one shot and returns the
        // instance.
        GameObject Shoot(GameObject prefab, float y = 0)
        {
            GameObject target = Object.Instantiate(prefab, new Vector3(5, y, 0), Quaternion.identity);
            game.Run("wait 2", "press Fire1", "wait 20");
            return target;
        }
        Boss boss = Shoot(Game.Manager.bossPrefabs[0]).GetComponent<Boss>();
        // One shot of gun 0 takes 18 health from the boss.
        Assert.Equal(100 - 18, boss.health);
        Object.Destroy(boss.gameObject);
        // The destroyable is raised to y 0.6 and must lose the same 18 of its 30 health.
        Assert.Equal(30 - 18, Shoot(Game.Manager.destroyablePrefabs[0], 0.6f).GetComponent<Destroyable>().health);
        // A hit on a dead boss sets its Die flag and counts as a boss kill. Within 300 frames the
        // object is gone.
        DeadBoss dead = Shoot(boss.deadBossPrefab).GetComponentInChildren<DeadBoss>();
        Assert.True(dead.GetComponent<Animator>().GetBool("Die"));
        Assert.Equal(1, Game.Data.bossesKilled);
        game.Run("wait 300");
        Assert.True(dead == null);
        // A projectile from enemy prefab 1's second attack can also be shot; a hit sets its Die
        // flag.
        Animator spit = Object.Instantiate(Game.Manager.enemyPrefabs[1].GetComponent<Enemy>().attacks[1].prefab, new Vector3(5, 1.3f, 0), Quaternion.identity).GetComponent<Animator>();
        game.Run("wait 2", "press Fire1", "wait 5");
        Assert.True(spit.GetBool("Die"));
    }
}
