using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class WorldTests
{
    static int Count<T>() where T : Component => Object.FindObjectsOfType<T>().Length;

    [Fact]
    public void Job25_EnemySeesChasesAttacksAndDies()
    {
        using var game = new Game("click New", "wait 5");
        Enemy enemy = Game.Find<Enemy>();
        Game.Teleport(31);
        for (int i = 0; i < 900 && enemy.cooldown < 400; i++) Host.Frame();
        Assert.InRange(enemy.cooldown, 400, 500);
        float seenAt = enemy.transform.position.x;
        for (int i = 0; i < 900 && Game.Data.health == 100; i++) Host.Frame();
        Assert.True(enemy.transform.position.x < seenAt - 3);
        Assert.True(Game.Data.health < 100);
        enemy.Damage(200);
        Assert.DoesNotContain(enemy, Game.Manager.enemies);
        Assert.False(enemy.GetComponent<Collider2D>().enabled || enemy.transform.GetChild(0).GetComponent<Collider2D>().enabled);
        game.Run("wait 1");
        Assert.True(enemy == null);
        Game.Manager.Save();
        Assert.Empty(JsonUtility.FromJson<SaveData>(File.ReadAllText(game.Folder + "/Save.ken")).enemies);
    }

    [Fact]
    public void Job26_EnemyBulletHitsThePlayer()
    {
        using var game = new Game("click New", "wait 5");
        Game.Teleport(10);
        GameObject bullet = Object.Instantiate(Game.Manager.enemyPrefabs[1].GetComponent<Enemy>().attacks[1].prefab, new Vector3(14, 1, 0), Quaternion.Euler(0, 0, 180));
        bullet.GetComponent<EnemyBullet>().damage = 7;
        bullet.GetComponent<Rigidbody2D>().AddRelativeForce(new Vector2(10, 0), ForceMode2D.Impulse);
        game.Run("wait 40");
        Assert.Equal(93, Game.Data.health);
        Assert.True(bullet == null);
    }

    [Fact]
    public void Job27_SpawnerAppliesItsMultipliers()
    {
        using var game = new Game("click New", "wait 5");
        Game.Teleport(54);
        game.Run("wait 40");
        Enemy spawned = Object.FindObjectsOfType<Enemy>().Single(e => e.id == 1);
        Assert.Equal(150, spawned.health);
        Assert.Equal(58, spawned.transform.position.x, 0);
        Assert.Contains(Object.FindObjectsOfType<SpriteRenderer>(), r => r.name == "Summon(Clone)");
    }

    [Fact]
    public void Job28_BossAttacksHealsAndDies()
    {
        using var game = new Game("click New", "wait 5");
        Boss boss = Game.Find<Boss>();
        boss.health = 90;
        game.Run("wait 130");
        Assert.Equal(92, boss.health);
        Game.Teleport(125);
        string[] attacks = { "Smash", "Laser", "Orb", "Summon" };
        int lowest = 100;
        for (int i = 0; i < 6000 && !attacks.All(a => game.Output.Contains("Boss Completed Attack " + a)); i++)
        {
            if (i % 200 == 0) Game.Player.transform.position = boss.transform.position - new Vector3(i % 400 == 0 ? 5 : 1, 0, 0);
            Host.Frame();
            lowest = System.Math.Min(lowest, Game.Data.health);
            Game.Data.health = 100;
        }
        Assert.All(attacks, a => Assert.Contains("Boss Completed Attack " + a, game.Output));
        Assert.True(lowest < 100);
        game.Run("wait 2");
        int died = 0;
        boss.onDie.AddListener(() => died++);
        Assert.Contains(Game.Manager.enemies, e => e.transform.position.x > 100);
        boss.Damage(500);
        Assert.Equal(1, died);
        Assert.DoesNotContain(Game.Manager.enemies, e => e.transform.position.x > 100);
        Assert.NotNull(Game.Find<DeadBoss>());
        Assert.Empty(Game.Manager.bosses);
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
        Assert.Equal(0.75f, boss.GetComponent<HealthBar>().healthDisplay);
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
        Game.Find<Boss>().Die();
        game.Run("wait 5");
        Assert.Contains("Speech: Spare me...", game.Output);
        DeadBoss dead = Game.Find<DeadBoss>();
        dead.StartCoroutine(dead.Die());
        Assert.Contains("Speech: Why...", game.Output);
        Assert.Equal(1, Game.Data.bossesKilled);
        Assert.True(dead.transform.parent.GetComponent<Animator>().GetBool("Die"));
        game.Run("wait 400");
        Assert.True(dead == null);
        Assert.Equal(1, JsonUtility.FromJson<SaveData>(File.ReadAllText(game.Folder + "/Save.ken")).player.bossesKilled);
    }

    [Fact]
    public void Job31_DialogBranchesByAnswer()
    {
        using var game = new Game("click New", "wait 5");
        Game.Teleport(21);
        game.Run("press Use", "wait 200");
        Assert.Contains("Speech: Will you help us?", game.Output);
        Assert.Contains("Answer 2: 2. No", game.Output);
        Assert.Equal(2, Game.Gui.currentCamera);
        game.Run("press 2", "wait 200");
        Assert.Contains("Speech: Too bad.", game.Output);
        Assert.Equal(-5, Game.Data.reputation);
        Assert.Equal("", Game.Gui.answers[0].text);
        Assert.False(Game.Manager.talkingToNpc);
        Game.Teleport(50);
        game.Run("wait 2");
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
        Assert.Equal(new[] { 49, 80 }, crates.Select(c => c.health));
        Assert.True(Game.Find<Throwable>().GetComponent<Rigidbody2D>().velocity.x > 0.5f);
        Assert.Equal(100, Game.Data.health);
    }
}
