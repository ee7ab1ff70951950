/*
 * Player tests that start the tutorial through the Game harness, set PlayerData fields or Teleport
 * the player, then script input and waits. Their checks read the player's position, equipped slot,
 * health, ammo and keys, door and item state, speech in the captured output, the player's audio
 * clips and the Save.ken the game writes into the test folder.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    /// <summary>
    /// The first walk should cover about 4 units; with playerSpeedMultiplier 2 the same wait
    /// leftward should cover about 8 and flip localScale.x to -1, and holding down then sets
    /// crawling.
    /// </summary>
    [Fact]
    public void Job12_MoveAndCrawlWithDifficultySpeed()
    {
        using var game = new Game("click New", "wait 5", "axis Horizontal 1", "wait 30");
        float walked = Game.Player.transform.position.x;
        Assert.InRange(walked, 3.5f, 4.5f);
        Game.Manager.difficulty.playerSpeedMultiplier = 2;
        game.Run("axis Horizontal -1", "wait 30");
        Assert.InRange(Game.Player.transform.position.x, walked - 8.5f, walked - 7.5f);
        Assert.Equal(-1, Game.Player.transform.localScale.x);
        game.Run("axis Horizontal 0", "axis Vertical -1", "wait 2");
        Assert.True(Game.Player.GetComponent<CharacterController2D>().crawling);
    }

    [Fact]
    public void Job13_EquipByKeysAndScrollWheel()
    {
        using var game = new Game("click New", "wait 5");
        // Candle, medkit and gun 0 are all owned so that each slot can be picked: key 3 gives slot
        // 2, key 1 slot 0, and a positive scroll slot 1, the gun.
        Game.Data.hasCandle = Game.Data.hasMedkit = true;
        Game.Data.gun = 0;
        game.Run("press 3");
        Assert.Equal(2, Game.Player.equipped);
        Assert.True(Game.Player.items[2].gameObject.activeSelf);
        game.Run("press 1");
        Assert.Equal(0, Game.Player.equipped);
        game.Run("axis Mouse ScrollWheel 0.1", "wait 1", "axis Mouse ScrollWheel 0");
        Assert.Equal(1, Game.Player.equipped);
        Assert.Same(Game.Manager.guns[0].itemSprite, Game.Gui.item.sprite);
    }
}

public class PlayerActionTests
{
    /// <summary>
    /// The first AudioSource is the voice that plays the empty-gun sound; Job24 reads the second
    /// for footsteps.
    /// </summary>
    static AudioSource Voice => Game.Player.GetComponents<AudioSource>()[0];

    [Fact]
    public void Job14_AimAndShootHitsEnemyHeadAndAlerts()
    {
        using var game = new Game("click New", "wait 5");
        Game.Data.gun = 0;
        Game.Data.ammoInClip[0] = 2;
        game.Run("press 2");
        Game.Teleport(31);
        Enemy enemy = Game.Find<Enemy>();
        // The enemy stands 7 units right of the player; the first shot leaves it at 35 health with
        // an alert cooldown of 400 to 600 and one of the two rounds left.
        enemy.transform.position = new Vector3(38, 0, 0);
        game.Run("mouse 1920 540", "wait 20", "press Fire1", "wait 10");
        Assert.Equal(35, enemy.health);
        Assert.InRange(enemy.cooldown, 400, 600);
        Assert.Equal(1, Game.Data.ammoInClip[0]);
        // Aimed lower on screen, the second shot is a headshot that kills, and with the clip empty
        // the third press plays noAmmoSound.
        game.Run("mouse 1920 620", "wait 30", "press Fire1", "wait 10");
        Assert.True(enemy.health <= 0);
        Assert.Contains("Headshot Enemy", game.Output);
        game.Run("wait 30", "press Fire1");
        Assert.Same(Game.Manager.guns[0].noAmmoSound, Voice.clip);
        game.Run("mouse 1900 900", "wait 30");
        float aim = Game.Player.arms.rotation.eulerAngles.z;
        // A 1280 by 720 render texture on the camera must not change the arm angle for the same
        // mouse point, to the nearest degree.
        Camera.main.targetTexture = new RenderTexture(1280, 720, 24);
        game.Run("wait 30");
        Assert.Equal(aim, Game.Player.arms.rotation.eulerAngles.z, 0);
    }

    [Fact]
    public void Job15_ReloadFillsTheClipFromAmmo()
    {
        using var game = new Game("click New", "wait 5");
        Game.Data.gun = 0;
        Game.Data.ammo[0] = 20;
        Game.Data.ammoInClip[0] = 5;
        // Reload moves 11 rounds to fill the clip from 5 to 16, leaving 20 - 11 = 9 in reserve.
        game.Run("press 2", "press Reload", "wait 70");
        Assert.Equal(16, Game.Data.ammoInClip[0]);
        Assert.Equal(9, Game.Data.ammo[0]);
        Assert.Contains("Ammo In Clip: 16", game.Output);
    }

    [Fact]
    public void Job16_MedkitHealsUpToTheCap()
    {
        using var game = new Game("click New", "wait 5");
        Game.Data.hasMedkit = true;
        Game.Data.healAmmo = 2;
        Game.Data.health = 30;
        // Uncapped, one medkit heals 30 to 80; with useHealthCap on, the next use from 80 stops at
        // 100, and the two uses spend both heals.
        game.Run("press 3", "wait 40", "press Fire1");
        Assert.Equal(80, Game.Data.health);
        Game.Manager.difficulty.useHealthCap = true;
        game.Run("wait 40", "press Fire1");
        Assert.Equal(100, Game.Data.health);
        Assert.Equal(0, Game.Data.healAmmo);
    }

    [Fact]
    public void Job17_BatDamagesPushesAndTurnsBackBullets()
    {
        using var game = new Game("click New", "wait 5");
        Game.Data.hasBat = true;
        Game.Teleport(37);
        Enemy enemy = Game.Find<Enemy>();
        enemy.transform.position = new Vector3(38.5f, 0, 0);
        // A bullet of the first enemy prefab's second attack is placed 0.5 right of and 2.5 above
        // the player, where one bat swing must hit it along with the enemy 1.5 to the right.
        EnemyBullet bullet = Object.Instantiate(Game.Manager.enemyPrefabs[0].GetComponent<Enemy>().attacks[1].prefab, new Vector3(37.5f, 2.5f, 0), Quaternion.identity).GetComponent<EnemyBullet>();
        game.Run("press Middle Mouse");
        Assert.True(enemy.health < 50);
        Assert.True(enemy.GetComponent<Rigidbody2D>().velocity.x > 0);
        Assert.Equal(10, bullet.rb.velocity.y, 3);
        Assert.True(bullet.GetComponent<Animator>().GetBool("Die"));
    }

    [Fact]
    public void Job18_PickUpEveryItem()
    {
        using var game = new Game("click New", "wait 5");
        // The player presses Use at each x in turn; afterwards only the ammo crate is left as an
        // Item, on sprite 2, and using it again keeps ammo[5] at 350.
        float[] at = { 3, 6, 9, 12, 15, 62, 65, 68, 71, 74, 77, 80, 83, 86, 89, 92, 95, 98 };
        foreach (float x in at)
        {
            Game.Teleport(x);
            game.Run("press Use", "wait 35");
        }
        Assert.Equal(new[] { 1, 1, 3, 6 }, new[] { Game.Data.keys, Game.Data.specialKeys, Game.Data.healAmmo, Game.Data.gun });
        Assert.True(Game.Data.hasCandle && Game.Data.hasMedkit && Game.Data.hasBat);
        Assert.Equal(new[] { 96, 72, 144, 78, 71, 350, 23 }, Game.Data.ammo);
        Item crate = Assert.Single(Object.FindObjectsOfType<Item>());
        Assert.Same(crate.sprites[2], crate.GetComponent<SpriteRenderer>().sprite);
        game.Run("press Use", "wait 35");
        Assert.Equal(350, Game.Data.ammo[5]);
        Assert.Contains("Speech: Ammo Crate", game.Output);
        // No save was clicked, yet Save.ken already holds the 350 rounds and a single, disabled
        // item.
        SaveData save = JsonUtility.FromJson<SaveData>(System.IO.File.ReadAllText(game.Folder + "/Save.ken"));
        Assert.Equal(350, save.player.ammo[5]);
        Assert.True(Assert.Single(save.items).disabled);
    }

    [Fact]
    public void Job19_DoorsNeedKeysAndOpen()
    {
        using var game = new Game("click New", "wait 5");
        Door door = Game.Find<Door>("Door");
        // Without a key the door stays shut and says it is locked; with one key the next use opens
        // it, spends the key, turns its collider off and saves door index 0 as open.
        Game.Teleport(23.5f);
        game.Run("press Use");
        Assert.Contains("Speech: It's Locked.", game.Output);
        Assert.False(door.open);
        Game.Data.keys = 1;
        game.Run("wait 35", "press Use");
        Assert.True(door.open);
        Assert.Equal(0, Game.Data.keys);
        Assert.False(door.GetComponent<Collider2D>().enabled);
        string save = System.IO.File.ReadAllText(game.Folder + "/Save.ken");
        Assert.Contains("{\"index\":0,\"open\":true", save);
        Assert.Contains("\"requireDeadBoss\":true", save);
        door.Close();
        Assert.False(door.open);
        Game.Teleport(104);
        game.Run("wait 35", "press Use", "wait 35");
        Game.Teleport(122);
        Game.Teleport(114.5f);
        game.Run("press Use");
        Assert.Contains("Speech: It's blocked from the other side.", game.Output);
        // Walking right from x 143.5 gives the boss refusal until Boss.Die; then leaving and
        // coming back must open Boss Door and leave Blocked Door enabled.
        Game.Teleport(143.5f);
        game.Run("axis Horizontal 1", "wait 20", "axis Horizontal 0");
        Assert.Contains("Speech: Kill the boss first.", game.Output);
        Game.Find<Boss>().Die();
        game.Run("axis Horizontal -1", "wait 10", "axis Horizontal 1", "wait 20", "axis Horizontal 0");
        Assert.True(Game.Find<Door>("Boss Door").open);
        Assert.False(Game.Find<Door>("Blocked Door").disabled);
    }

    [Fact]
    public void Job20_InteractableSlidesTheBlastDoor()
    {
        using var game = new Game("click New", "wait 5");
        BlastDoor blast = Game.Find<BlastDoor>();
        // With the Box moved to 107, using the switch at 104 must open the blast door to a sprite
        // height near 0.5, play its sound and save blast door index 4 as open.
        Game.Find<ObjectPos>("Box").transform.position = new Vector3(107, 0, 0);
        Game.Teleport(104);
        game.Run("press Use", "wait 60");
        Assert.True(blast.open);
        Assert.Equal(0.5f, blast.GetComponent<SpriteRenderer>().size.y, 1);
        Assert.Same(Game.Find<Interactable>("Switch").sprites[2], Game.Find<Interactable>("Switch").GetComponent<SpriteRenderer>().sprite);
        Assert.False(Game.Find<Door>("Blocked Door").disabled);
        Assert.True(blast.GetComponent<AudioSource>().isPlaying);
        Assert.Contains("\"blastDoors\":[{\"index\":4,\"open\":true}]", System.IO.File.ReadAllText(game.Folder + "/Save.ken"));
    }

    [Fact]
    public void Job21_NoteOpensAndClosesOnWalkingAway()
    {
        using var game = new Game("click New", "wait 5");
        // Using the note at x 18 fills the HUD note; walking back to x 14 must close it.
        Game.Teleport(18);
        game.Run("press Use");
        Assert.True(Game.Gui.note.activeSelf);
        Assert.Equal("Welcome", Game.Gui.noteTitleText.text);
        Assert.Equal("Find the key to open the door.", Game.Gui.noteBodyText.text);
        Assert.Same(Game.Gui.noteSprites[0], Game.Gui.note.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite);
        game.WalkTo(14);
        Assert.False(Game.Gui.note.activeSelf);
    }

    [Fact]
    public void Job22_ThrowableIsCarriedThrownAndDropped()
    {
        using var game = new Game("click New", "wait 5");
        Throwable vase = Game.Find<Throwable>();
        Game.Teleport(28);
        // Use lifts the vase to height 1.2 as the player's thrower, pressing down drops it with
        // its collider on, and after a new pickup Fire1 throws it faster than 10.
        game.Run("press Use", "wait 5");
        Assert.Same(vase, Game.Player.thrower);
        Assert.Equal(1.2f, vase.transform.position.y, 2);
        game.Run("axis Vertical -1", "wait 3", "axis Vertical 0");
        Assert.Null(Game.Player.thrower);
        Assert.True(vase.GetComponent<Collider2D>().enabled);
        game.Run("wait 60", "press Use", "wait 5", "mouse 1920 900", "wait 20", "press Fire1", "wait 2");
        Assert.True(vase.GetComponent<Rigidbody2D>().velocity.magnitude > 10);
    }

    [Fact]
    public void Job23_DamageFallAndDeathReloads()
    {
        using var game = new Game("click New", "wait 5");
        Game.Player.Damage(10);
        Assert.Equal(90, Game.Data.health);
        // Dropping in at x 179 costs 20 to 30 of the 90 health.
        Game.Teleport(179);
        game.Run("wait 60");
        Assert.InRange(Game.Data.health, 60, 70);
        Player2D before = Game.Player;
        // Damage of 100 kills: music must play, and after the wait the old player is gone, with
        // health 100 and scene LEVEL TUTORIAL back.
        Game.Player.Damage(100);
        Assert.True(MusicManager.music.GetComponent<AudioSource>().isPlaying);
        game.Run("wait 120");
        Assert.True(before == null);
        Assert.Equal(100, Game.Data.health);
        Assert.Equal("LEVEL TUTORIAL", Game.Data.scene);
    }

    [Fact]
    public void Job24_FootstepsFollowTheFloor()
    {
        using var game = new Game("click New", "wait 5");
        AudioSource feet = Game.Player.GetComponents<AudioSource>()[1];
        game.Run("axis Horizontal 1", "wait 40");
        // The starting floor plays footstep clip 0; at x 47 the clip becomes 2.
        Assert.Same(Game.Player.footstepSounds[0], feet.clip);
        Game.Teleport(47);
        game.Run("wait 40");
        Assert.Same(Game.Player.footstepSounds[2], feet.clip);
    }
}
