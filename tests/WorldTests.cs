/*
 * Scenario tests each cover one area of game behaviour: enemy sight, chasing and death; drops;
 * enemy bullets; spawner multipliers; both boss types; dead-boss dialog and saving; NPC dialog;
 * explosions and destroyables; thrown objects; level exits; triggers; sound areas; visual effects;
 * a sprinkler; and standalone helpers. Each test starts a `Game` session, usually a new game in
 * the tutorial, and moves the player with `Game.Teleport` to the x position of the feature under
 * test. It then either runs scripted input and waits or steps single frames with `Host.Frame`, and
 * checks `Game.Data`, manager lists, components, the text output log or the save file written to
 * `game.Folder`. The shared `Area` helper gives signed triangle area to check winding. For
 * example, the triangle (0,0),(1,0),(0,1) gives (1·1 − 0·0)/2 = +0.5, and listing it the other way
 * round gives −0.5.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class WorldTests
{
    /// <summary>
    /// Counts the live components of type T in the loaded scenes.
    /// </summary>
    static int Count<T>() where T : Component => Object.FindObjectsOfType<T>().Length;

    // The signed area of the triangles an index list makes: negative when they wind clockwise.
    public static float Area(Vector2[] p, int[] t) => Enumerable.Range(0, t.Length / 3).Sum(i =>
        ((p[t[3 * i + 1]].x - p[t[3 * i]].x) * (p[t[3 * i + 2]].y - p[t[3 * i]].y) - (p[t[3 * i + 1]].y - p[t[3 * i]].y) * (p[t[3 * i + 2]].x - p[t[3 * i]].x)) / 2);

    [Fact]
    public void Job25_EnemySeesChasesAttacksAndDies()
    {
        // Difficulty 0 is picked before a new game, so the numbers below are the lowest-difficulty
        // ones.
        using var game = new Game("click Settings", "choose Difficulty 0", "click Back", "click New", "wait 5");
        Enemy enemy = Game.Find<Enemy>();
        Game.Teleport(31);
        // Steps single frames, at most 900, until the enemy's cooldown reaches 400. The assertion
        // then allows up to 500, so the value must not overshoot far.
        for (int i = 0; i < 900 && enemy.cooldown < 400; i++) Host.Frame();
        Assert.InRange(enemy.cooldown, 400, 500);
        float seenAt = enemy.transform.position.x;
        // Steps until the player takes a hit. By then the enemy must have moved more than 3 units
        // left of where it first saw the player.
        for (int i = 0; i < 900 && Game.Data.health == 100; i++) Host.Frame();
        Assert.True(enemy.transform.position.x < seenAt - 3);
        Assert.True(Game.Data.health < 100);
        enemy.Damage(200);
        // A lethal hit takes the enemy out of the manager's list and disables both colliders at
        // once; the object itself is only gone one frame later.
        Assert.DoesNotContain(enemy, Game.Manager.enemies);
        Assert.False(enemy.GetComponent<Collider2D>().enabled || enemy.transform.GetChild(0).GetComponent<Collider2D>().enabled);
        game.Run("wait 1");
        Assert.True(enemy == null);
        Game.Manager.Save();
        // A save made after the kill lists no enemies.
        Assert.Empty(JsonUtility.FromJson<SaveData>(File.ReadAllText(game.Folder + "/Save.ken")).enemies);
        Enemy spitter = Object.Instantiate(Game.Manager.enemyPrefabs[1], Game.Player.transform.position + Vector3.right, Quaternion.identity).GetComponent<Enemy>();
        // With only its projectile attacks left, a spitter placed one unit from the player must
        // let 20 frames run to completion.
        spitter.attacks = spitter.attacks.Where(a => a.type == Enemy.AttackType.Projectile).ToArray();
        Assert.True(game.Finishes("wait 20"));
    }

    [Fact]
    public void Job25_EndlessEnemiesDropItemsByTheirId()
    {
        using var game = new Game("click Endless", "wait 5");
        // Six spawns from the endless spawner with id 2 give enough enemies for drops.
        EnemySpawner spawner = Object.FindObjectsOfType<EnemySpawner>().Single(s => s.id == 2);
        for (int i = 0; i < 6; i++) spawner.Spawn();
        game.Run("wait 1");
        int items = Count<Item>();
        // Only the item prefabs that were at positions 0 and 17 remain. The test then expects an
        // item with id 17 among the drops.
        Game.Manager.itemPrefabs = new[] { Game.Manager.itemPrefabs[0], Game.Manager.itemPrefabs[17] };
        foreach (Enemy enemy in Game.Manager.enemies.ToList()) enemy.Damage(500);
        game.Run("wait 1");
        Assert.Empty(Game.Manager.enemies);
        // Killing every enemy at once must add between 2 and 8 items.
        Assert.InRange(Count<Item>() - items, 2, 8);
        Assert.Contains(Object.FindObjectsOfType<Item>(), i => i.id == 17);
    }

    [Fact]
    public void Job26_EnemyBulletHitsThePlayer()
    {
        using var game = new Game("click New", "wait 5");
        Game.Teleport(10);
        // A rotation of 180 degrees turns the relative impulse around, so the bullet starting at x
        // 14 travels left toward the player at x 10.
        GameObject bullet = Object.Instantiate(Game.Manager.enemyPrefabs[1].GetComponent<Enemy>().attacks[1].prefab, new Vector3(14, 1, 0), Quaternion.Euler(0, 0, 180));
        bullet.GetComponent<EnemyBullet>().damage = 7;
        bullet.GetComponent<Rigidbody2D>().AddRelativeForce(new Vector2(10, 0), ForceMode2D.Impulse);
        game.Run("wait 40");
        // Damage set to 7 leaves 100 − 7 = 93 health, and the bullet is destroyed on impact.
        Assert.Equal(93, Game.Data.health);
        Assert.True(bullet == null);
        bullet = Object.Instantiate(Game.Manager.enemyPrefabs[1].GetComponent<Enemy>().attacks[1].prefab, new Vector3(12, 1, 0), Quaternion.identity);
        bullet.GetComponent<EnemyBullet>().damage = 7;
        bullet.GetComponent<Rigidbody2D>().AddRelativeForce(new Vector2(1, 0), ForceMode2D.Impulse);
        game.Run("wait 20");
        Game.Teleport(13);
        // Health must stay at 93 after the player is moved to x 13, next to where the second,
        // slow, right-moving bullet started.
        Assert.Equal(93, Game.Data.health);
    }

    [Fact]
    public void Job27_SpawnerAppliesItsMultipliers()
    {
        using var game = new Game("click New", "wait 5");
        Game.Teleport(54);
        game.Run("wait 40");
        Enemy spawned = Object.FindObjectsOfType<Enemy>().Single(e => e.id == 1);
        // The spawner's multipliers give the spawned enemy 150 health, 4 damage and a speed
        // between 8 and 12.
        Assert.Equal(150, spawned.health);
        Assert.Equal(4, spawned.damage);
        Assert.InRange(spawned.speed.x, 8, 12);
        // With precision 0 the spawned enemy's x position must round to 58.
        Assert.Equal(58, spawned.transform.position.x, 0);
        // A "Summon" sprite clone appears with the spawn.
        Assert.Contains(Object.FindObjectsOfType<SpriteRenderer>(), r => r.name == "Summon(Clone)");
    }

    [Fact]
    public void Job28_BossAttacksHealsAndDies()
    {
        using var game = new Game("click New", "wait 5");
        Boss boss = Game.Find<Boss>();
        boss.health = 90;
        game.Run("wait 130");
        // Over 130 frames a boss at 90 health heals to 92.
        Assert.Equal(92, boss.health);
        Game.Teleport(125);
        string[] attacks = { "Smash", "Laser", "Orb", "Summon" };
        int lowest = 100;
        for (int i = 0; i < 6000 && !attacks.All(a => game.Output.Contains("Boss Completed Attack " + a)); i++)
        {
            // Every 200 frames puts the player beside the boss, on the side facing x 135. It
            // alternates a distance of 5 (when i is a multiple of 400) and 1 (at 200, 600, …), so
            // both far and near attacks get a chance.
            if (i % 200 == 0) Game.Player.transform.position = boss.transform.position + new Vector3((i % 400 == 0 ? 5 : 1) * (boss.transform.position.x < 135 ? 1 : -1), 0, 0);
            Host.Frame();
            lowest = System.Math.Min(lowest, Game.Data.health);
            // The lowest health seen is recorded, and health is then reset to 100 each frame so
            // the player never dies during the loop.
            Game.Data.health = 100;
        }
        Assert.All(attacks, a => Assert.Contains("Boss Completed Attack " + a, game.Output));
        Assert.True(lowest < 100);
        game.Run("wait 2");
        Destroyable healer = Game.Find<Destroyable>("Healer");
        // Before the kill, some enemies stand past x 100. The DoesNotContain check after the kill
        // shows they are removed along with the healer.
        Assert.Contains(Game.Manager.enemies, e => e.transform.position.x > 100);
        boss.Damage(500);
        game.Run("wait 1");
        Assert.True(healer == null);
        Assert.DoesNotContain(Game.Manager.enemies, e => e.transform.position.x > 100);
        // Killing the boss leaves a DeadBoss object and an empty boss list.
        Assert.NotNull(Game.Find<DeadBoss>());
        Assert.Empty(Game.Manager.bosses);
        Boss melee = Object.Instantiate(Game.Manager.bossPrefabs[0], Game.Player.transform.position + new Vector3(5, 0, 0), Quaternion.identity).GetComponent<Boss>();
        melee.health = 50;
        // A fresh boss keeps only its melee attacks, and 20 frames at 5 units from the player must
        // run to completion.
        melee.attacks.RemoveAll(a => a.type != Attack.AttackType.Melee);
        Assert.True(game.Finishes("wait 20"));
        melee.Damage(10);
        // Ten damage from 50 health gives a bar value of 40/50 = 0.8.
        Assert.Equal(0.8f, melee.GetComponent<HealthBar>().healthDisplay, 3);
        melee.attacks[0].type = Attack.AttackType.Projectile;
        Game.Player.transform.position = melee.transform.position + Vector3.right;
        // Switching the remaining attack to projectile with the player 1 unit away must also run
        // 20 frames to completion.
        Assert.True(game.Finishes("wait 20"));
    }

    [Fact]
    public void Job29_OldBossFiresLasersAndBreaks()
    {
        using var game = new Game("click New", "wait 5");
        Game.Teleport(153);
        game.Run("wait 600");
        Assert.True(Game.Data.health < 100);
        Assert.Contains("Boss performed attack #0", game.Output);
        BossOld boss = Game.Find<BossOld>();
        boss.Damage(50);
        // Fifty damage leaves the bar at 0.75.
        Assert.Equal(0.75f, boss.GetComponent<HealthBar>().healthDisplay);
        // Destroying every "Power Cell" removes the old boss within one frame and leaves an
        // explosion.
        foreach (Destroyable cell in Object.FindObjectsOfType<Destroyable>().Where(d => d.name == "Power Cell")) cell.Damage(100);
        game.Run("wait 1");
        Assert.True(boss == null);
        Assert.NotNull(Game.Find<Explosion>("Explosion(Clone)"));
    }

    [Fact]
    public void Job30_DeadBossSpeaksDiesAndIsSaved()
    {
        using var game = new Game("click New", "wait 5");
        Game.Teleport(130);
        Boss boss = Game.Find<Boss>();
        // Adds a "Mercy" answer to the dead-boss prefab's dialog, so answer 1 below picks this
        // branch.
        boss.deadBossPrefab.transform.GetChild(0).GetComponent<DialogGenerator>().dialog.branches.Add(new DialogBranch { answer = "Mercy", dialog = new() { "Thank you." }, branches = new(), onTalk = new() });
        boss.Die();
        game.Run("wait 5");
        Assert.Contains("Speech: Spare me...", game.Output);
        game.Run("wait 80", "press 1", "wait 5");
        Assert.Contains("Speech: Thank you.", game.Output);
        DeadBoss dead = Game.Find<DeadBoss>();
        // The Die coroutine shows its line at once and counts the kill before the first frame has
        // passed.
        dead.StartCoroutine(dead.Die());
        Assert.Contains("Speech: Why...", game.Output);
        Assert.Equal(1, Game.Data.bossesKilled);
        Assert.True(dead.transform.parent.GetComponent<Animator>().GetBool("Die"));
        game.Run("wait 400");
        Assert.True(dead == null);
        // The save file holds the kill, although the test never calls Save.
        Assert.Equal(1, JsonUtility.FromJson<SaveData>(File.ReadAllText(game.Folder + "/Save.ken")).player.bossesKilled);
    }

    [Fact]
    public void Job31_DialogBranchesByAnswer()
    {
        using var game = new Game("click New", "wait 5");
        Game.Teleport(21);
        game.Run("press Use", "wait 200");
        Assert.Contains("Speech: Will you help us?", game.Output);
        Assert.Contains("Answer 4: 4. Who are you?", game.Output);
        // Camera 2 is active while the conversation runs, and camera 0 comes back when it ends.
        Assert.Equal(2, Game.Gui.currentCamera);
        game.Run("press 1", "wait 200");
        Assert.Contains("Speech: Thank you!", game.Output);
        Assert.Equal(5, Game.Data.reputation);
        // After the chosen answer the first answer slot is cleared to an empty string.
        Assert.Equal("", Game.Gui.answers[0].text);
        Assert.False(Game.Manager.talkingToNpc);
        Assert.Equal(0, Game.Gui.currentCamera);
        Game.Teleport(22);
        game.Run("press Use", "wait 2");
        // Using the object at x 22 gives one heal-ammo pickup.
        Assert.Equal(1, Game.Data.healAmmo);
        Game.Teleport(50);
        game.Run("wait 2");
        // At x 50 speech starts without pressing Use.
        Assert.Contains("Speech: Static...", game.Output);
    }

    [Fact]
    public void Job32_ExplosionDamageFallsOffWithDistance()
    {
        using var game = new Game("click New", "wait 5");
        Destroyable[] crates = new[] { 27f, 30f }.Select(x => Object.Instantiate(Game.Manager.destroyablePrefabs[0], new Vector3(x, 0, 0), Quaternion.identity).GetComponent<Destroyable>()).ToArray();
        foreach (Destroyable crate in crates) crate.health = 100;
        Object.Instantiate(Game.Manager.transform.Find("Prefabs").Find("Explosion").gameObject, new Vector3(26, 0, 0), Quaternion.identity);
        game.Run("wait 3");
        // An explosion at x 26 costs the crate 1 unit away 51 health (100 to 49) and the crate 4
        // units away 20 (100 to 80). The player is out of range and stays at 100 health.
        Assert.Equal(new[] { 49, 80 }, crates.Select(c => c.health));
        Assert.True(Game.Find<Throwable>().GetComponent<Rigidbody2D>().velocity.x > 0.5f);
        Assert.Equal(100, Game.Data.health);
        game.Run("wait 90");
        Assert.Equal(Vector2.zero, crates[0].GetComponent<Rigidbody2D>().velocity);
        // The near crate is pushed right and has come to rest between x 28 and 30 after 90 frames.
        Assert.InRange(crates[0].transform.position.x, 28, 30);
    }

    [Fact]
    public void Job33_DestroyableBreaksSpawnsAndExplodes()
    {
        using var game = new Game("click New", "wait 5");
        Destroyable crate = Game.Find<Destroyable>("Crate"), barrel = Game.Find<Destroyable>("Barrel");
        crate.Damage(10);
        game.Run("wait 1");
        // After 10 damage the bar value and the width of the last sprite are both 0.2, so the bar
        // sprite's width follows the health fraction.
        Assert.Equal(0.2f, crate.GetComponent<HealthBar>().healthDisplay, 3);
        Assert.Equal(0.2f, crate.GetComponentsInChildren<SpriteRenderer>().Last().size.x, 3);
        crate.Damage(20);
        game.Run("wait 1");
        // Another 20 damage destroys the crate and leaves debris behind.
        Assert.True(crate == null);
        Assert.NotNull(Game.Find<SpriteRenderer>("Debris(Clone)"));
        Rigidbody2D vase = Game.Find<Throwable>().GetComponent<Rigidbody2D>();
        barrel.Damage(50);
        game.Run("wait 2");
        Assert.True(barrel == null);
        // The barrel's explosion pushes the vase left faster than 1 and logs the push.
        Assert.True(vase.velocity.x < -1);
        Assert.Contains("Added explosion force to Vase", game.Output);
        Assert.NotNull(Game.Find<Explosion>("Explosion(Clone)"));
    }

    [Fact]
    public void Job34_ThrownVaseSoundsAndBreaks()
    {
        using var game = new Game("click New", "wait 5");
        Game.Teleport(28);
        Throwable vase = Game.Find<Throwable>();
        // Use picks the vase up, the mouse moves to aim, and Fire1 throws it. It must break into
        // at least two debris pieces within 120 frames.
        game.Run("press Use", "wait 5", "mouse 1920 900", "wait 20", "press Fire1", "wait 120");
        Assert.True(vase == null);
        Assert.True(Object.FindObjectsOfType<SpriteRenderer>().Count(r => r.name == "Debris(Clone)") >= 2);
    }

    [Fact]
    public void Job35_NextLevelFadesIntoTheNextScene()
    {
        using var game = new Game("click New", "wait 5");
        Game.Teleport(185, -10);
        game.Run("wait 2");
        // Reaching x 185, y −10 darkens the screen at once, but the scene change to the endless
        // level only comes after the fade.
        Assert.True(Game.Gui.dark.gameObject.activeSelf);
        Assert.Equal("LEVEL TUTORIAL", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        game.Run("wait 150");
        Assert.Equal("LEVEL ENDLESS", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void Job36_TriggerEventEntersAfterDelayAndDisablesOnExit()
    {
        using var game = new Game("click New", "wait 5");
        var trigger = Game.Find<TriggerEvent>("Spawn Trigger");
        Game.Teleport(54);
        Assert.Single(Object.FindObjectsOfType<Enemy>());
        // The trigger acts after a delay: 35 frames after entry it logs the entry, adds a second
        // enemy and plays its sound.
        game.Run("wait 35");
        Assert.Contains("Player Entered a trigger.", game.Output);
        Assert.Equal(2, Object.FindObjectsOfType<Enemy>().Length);
        Assert.True(trigger.GetComponent<AudioSource>().isPlaying);
        Game.Find<Door>("Door").Open(true);
        Game.Teleport(60);
        Assert.False(trigger.GetComponent<Collider2D>().enabled);
        // Leaving the trigger for x 60 disables its collider and closes the door that was opened
        // just before.
        Assert.False(Game.Find<Door>("Door").open);
    }

    [Fact]
    public void Job37_SoundAreaChangesTheMusic()
    {
        using var game = new Game("click New", "wait 5");
        // The second AudioSource on the music object plays one of its tracks.
        AudioSource music = MusicManager.music.GetComponents<AudioSource>()[1];
        Assert.True(music.isPlaying);
        Assert.Contains(music.clip, MusicManager.music.tracks);
        Game.Teleport(48);
        // Entering the area at x 48 switches the mixer to the "Cave" snapshot at once. After 100
        // frames the second sound clip is playing.
        Assert.Equal("Cave", SoundManager.sound.mixer.currentSnapshot.name);
        game.Run("wait 100");
        AudioSource sound = SoundManager.sound.GetComponent<AudioSource>();
        Assert.Equal(1, SoundManager.sound.soundIndex);
        Assert.Same(SoundManager.sound.clips[1], sound.clip);
        Assert.True(sound.isPlaying);
        Time.timeScale = 0.5f;
        game.Run("wait 1");
        // Sound pitch follows the time scale, here 0.5.
        Assert.Equal(0.5f, sound.pitch);
    }

    [Fact]
    public void Job38_EffectsMoveTheirObjects()
    {
        using var game = new Game("click New", "wait 5", "mouse 960 540");
        Transform camera = Camera.main.transform.GetChild(0);
        Transform fan = Game.Find<Turn>().transform, clouds = Game.Find<Parallaxing>().layers[0];
        Vector3 cloudsAt = clouds.position;
        Game.Teleport(170);
        // A screen shake of 1 should move the camera child away from its rest position.
        Game.Manager.screenShake = 1;
        Renderer waterfall = Game.Find<AnimateTiledTexture>().GetComponent<Renderer>();
        game.Run("wait 30");
        Assert.NotEqual(Vector3.zero, camera.localPosition);
        // The fan's z angle, rounded, stays a multiple of 90.
        Assert.Equal(0, Mathf.Round(fan.rotation.eulerAngles.z) % 90);
        Assert.NotEqual(cloudsAt.x, clouds.position.x);
        Assert.Equal(new Vector2(0.5f, 0.5f), waterfall.sharedMaterial.GetTextureScale("_MainTex"));
        Assert.NotEqual(Vector2.zero, waterfall.sharedMaterial.GetTextureOffset("_MainTex"));
        Assert.Equal(new Vector2(6, 2), Game.Find<TextureScaleChange>().GetComponent<Renderer>().material.GetTextureScale("_MainTex"));
        Assert.Equal(Camera.main.transform.position.x, Game.Find<MousePos>().transform.position.x, 2);
        Assert.InRange(Game.Find<SpeedVariator>().GetComponent<Animator>().GetFloat("Speed"), 0.5f, 1.5f);
        Assert.Equal(Camera.main.WorldToScreenPoint(Game.Find<Interactable>("Guide").transform.position), Game.Find<UIFollowObject>().pos);
        Transform box = Game.Find<ObjectPos>("Box").transform;
        box.position = new Vector3(118.04f, 0.123f, 0);
        game.Run("wait 1");
        // Box x of 118.04 is snapped back to 118.0 within one frame.
        Assert.Equal(118.0f, box.position.x, 3);
        box.GetComponent<RoundPos>().offset = new Vector3(0, 0.3f, 0);
        // Gives the box a 0.3 y offset and stops the fan, for the checks after the 60-frame wait.
        Game.Find<Turn>().speed = 0;
        // No trail's end alpha may exceed 1.
        Assert.Equal(0, Object.FindObjectsOfType<TrailFader>().Count(f => f.GetComponent<LineRenderer>().endColor.a > 1));
        Assert.NotNull(Game.Find<PolygonMesh2D>().GetComponent<PolygonCollider2D>());
        game.Run("wait 60");
        // Sixty frames later the shake has died down to within 0.01, the box y stays in −0.5..0.5
        // and the stopped fan is at 0 degrees.
        Assert.InRange(camera.localPosition.magnitude + Mathf.Abs(camera.localRotation.z), 0, 0.01f);
        Assert.InRange(box.position.y, -0.5f, 0.5f);
        Assert.Equal(0, fan.rotation.eulerAngles.z);
    }

    [Fact]
    public void Job39_SprinklerPutsOutTheFire()
    {
        using var game = new Game("click New", "wait 5");
        ParticleSystem flames = Game.Find<ParticleSystem>("Flames");
        Game.Teleport(109.5f);
        game.Run("wait 20");
        Assert.True(flames.isPlaying);
        // Using the sprinkler starts its particles and stops both the flames and the smoke.
        game.Run("press Use", "wait 20");
        Assert.True(Game.Find<ParticleSystem>("Sprinkler").isPlaying);
        Assert.False(flames.isPlaying || Game.Find<ParticleSystem>("Smoke").isPlaying);
    }

    [Fact]
    public void Job40_CallsComputeTheirResults()
    {
        using var game = new Game();
        Vector2[] square = { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
        // Two clockwise triangles over the unit square have a signed area of −1.
        Assert.Equal(-1, Area(square, new Triangulator(square).Triangulate()), 3);
        var line = new GameObject("Line").AddComponent<LineRenderer>();
        // A cast with 3 points gives 3 line positions. The last point lies further right and lower
        // than the one before it, so the path curves down.
        TrajectorySimulation.PhysicsCast(Vector2.zero, Vector2.right, 60, line, 3, 0);
        Assert.Equal(3, line.positionCount);
        Assert.True(line.GetPosition(2).x > line.GetPosition(1).x && line.GetPosition(2).y < line.GetPosition(1).y);
        new GameObject("Floor").AddComponent<BoxCollider2D>().size = new Vector2(20, 9);
        // The 20x9 floor centred at the origin has its top at y 4.5. A cast from y 5 must end its
        // third point there, to 2 decimal places.
        TrajectorySimulation.PhysicsCast(new Vector2(0, 5), Vector2.right, 60, line, 3, -1);
        Assert.Equal(4.5f, line.GetPosition(2).y, 2);
        var body = new GameObject("Body").AddComponent<Rigidbody2D>();
        body.transform.position = new Vector3(4, 0, 0);
        body.AddExplosionForce(100, Vector3.zero, 10);
        body.AddExplosionForce(100, Vector3.zero, 10, 2);
        body.gravityScale = 0;
        Host.Frames(2);
        // The body sits at (4,0) with the explosions at the origin, so the first call pushes only
        // along x. The expected velocity is (120 × 0.02, 80 × 0.02) = (2.4, 1.6), with 60 along x
        // from each call and 80 along y from the second call only.
        Assert.Equal(new Vector2((60 + 60) * 0.02f, 80 * 0.02f), body.velocity);
        Random.InitState(3);
        int hits = Enumerable.Range(0, 1000).Count(_ => GameManager.Chance(0.25f));
        // With seed 3, a 0.25 chance over 1000 tries must hit 200 to 300 times, around the
        // expected 250.
        Assert.InRange(hits, 200, 300);
    }
}
