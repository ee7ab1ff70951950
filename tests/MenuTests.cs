/*
 * Menu and level-flow tests, each starting a Game from the harness, which boots the engine in a
 * fresh temporary folder and passes every script line to Host.Run. A test mixes scripted clicks,
 * presses and waits with direct calls on GameManager.control. It then checks the active scene, the
 * manager's state, the files in the folder and the captured console text. Tests run one at a time,
 * as the harness's assembly attribute sets, and the harness's Dispose fails any test whose output
 * holds "Exception: ".
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests
{
    /// <summary>
    /// Settings.json is written between two starts on the same folder, so only the second
    /// Host.Start can apply its volume 0.25, difficulty index 2 and vignette off.
    /// </summary>
    [Fact]
    public void Job01_StartAppliesSavedSettings()
    {
        using var game = new Game();
        File.WriteAllText(game.Folder + "/Settings.json", "{\"masterVolume\":0.25,\"difficulty\":2,\"vignette\":false}");
        Host.Start(game.Folder);
        game.Run("wait 2");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.NotNull(SoundManager.sound);
        Assert.NotNull(MusicManager.music);
        SoundManager.sound.mixer.GetFloat("Master Volume", out float volume);
        Assert.Equal(0.25f, volume);
        // Same, not Equal: the chosen difficulty must be that very entry of difficulties.
        Assert.Same(Game.Manager.difficulties[2], Game.Manager.difficulty);
        Assert.Contains("Vignette: FALSE", game.Output);
    }

    /// <summary>
    /// Save.ken is read as JSON, just like Save.ken.json.
    /// </summary>
    static SaveData Saved(Game game, string file = "Save.ken") => JsonUtility.FromJson<SaveData>(File.ReadAllText(game.Folder + "/" + file));

    [Fact]
    public void Job02_NewGameResetsDataAndShowsProgress()
    {
        using var game = new Game("click New", "wait 5");
        Assert.Equal("LEVEL TUTORIAL", SceneManager.GetActiveScene().name);
        // Keys are raised first so the reset to 0 shows, and the old GameGuiManager is kept so its
        // progress slider can be seen to end full while New brings a new one.
        Game.Data.keys = 3;
        GameGuiManager gui = Game.Gui;
        Game.Manager.New();
        Assert.Equal(0, Game.Data.keys);
        game.Run("wait 3");
        Assert.Equal(1f, gui.progressSlider.value);
        Assert.NotSame(gui, Game.Gui);
        Assert.Contains("Going to scene: LEVEL TUTORIAL", game.Output);
    }

    [Fact]
    public void Job03_EndlessSkipsSavingAndRestartsOnDeath()
    {
        using var game = new Game("click Endless", "wait 5");
        Assert.Equal("LEVEL ENDLESS", SceneManager.GetActiveScene().name);
        Assert.True(Game.Manager.endlessMode);
        Assert.True(Object.FindObjectsOfType<Enemy>().Length >= 2);
        // Endless mode writes no save.
        Game.Manager.Save();
        Assert.False(File.Exists(game.Folder + "/Save.ken"));
        // Damage of 150 is more than the full 100 health; after the wait the endless level runs
        // again with health 100 and one death counted.
        Game.Player.Damage(150);
        game.Run("wait 150");
        Assert.Equal("LEVEL ENDLESS", SceneManager.GetActiveScene().name);
        Assert.Equal(100, Game.Data.health);
        Assert.Equal(1, Game.Data.deaths);
    }

    [Fact]
    public void Job04_SaveWritesEveryRegisteredObject()
    {
        using var game = new Game("click New", "wait 5", "press Cancel", "click Save JSON", "press Cancel", "click Save");
        foreach (string file in new[] { "Save.ken", "Save.ken.json" })
        {
            // The counts pair in order with enemies, bosses, doors, blast doors, objects,
            // destroyables and throwables, and both files must agree.
            SaveData save = Saved(game, file);
            Assert.Equal(18, save.items.Count);
            Assert.Equal(new[] { 1, 1, 4, 1, 1, 5, 1 }, new[] { save.enemies.Count, save.bosses.Count, save.doors.Count, save.blastDoors.Count, save.objects.Count, save.destroyables.Count, save.throwables.Count });
            Assert.Equal("LEVEL TUTORIAL", save.player.scene);
        }
        Assert.Contains("Finished Saving Data", game.Output);
    }

    [Fact]
    public void Job05_LoadRestoresTheSavedGame()
    {
        using var game = new Game("click New", "wait 5");
        // A pickup at x 3, the opened Door, one object instantiated under the environment loader
        // and the opened blast door are saved, and each must come back after Load.
        Game.Teleport(3);
        game.Run("press Use", "wait 3");
        Game.Teleport(31);
        Game.Find<Door>("Door").Open(true);
        Object.Instantiate(Game.Manager.objectPrefabs[0], Game.Manager.environmentLoader.transform).transform.position = new Vector3(31, 3, 0);
        Game.Find<BlastDoor>().Interact();
        game.Run("wait 10", "press Cancel", "click Save", "press Cancel", "click Main Menu", "wait 5", "click Load", "wait 10");
        Assert.Equal("LEVEL TUTORIAL", SceneManager.GetActiveScene().name);
        Assert.InRange(Game.Player.transform.position.x, 30.9f, 31.1f);
        Assert.Equal(1, Game.Data.keys);
        // 17 is one fewer than the 18 items Job04 finds in a fresh save.
        Assert.Equal(17, Object.FindObjectsOfType<Item>().Length);
        Assert.True(Game.Find<Door>("Door").open);
        Assert.True(Game.Find<BlastDoor>().open);
        Assert.Single(Object.FindObjectsOfType<ObjectPos>(), o => o.instantiated);
        Assert.Equal(5, Object.FindObjectsOfType<Destroyable>().Length);
        Assert.Single(Object.FindObjectsOfType<Enemy>());
        Assert.Single(Object.FindObjectsOfType<Throwable>());
        Assert.False(Game.Manager.loading);
    }

    [Fact]
    public void Job06_QuitWritesSettings()
    {
        // One click on Bloom is expected to turn bloom off, and Quit must both set
        // Application.isQuitting and write that choice to Settings.json.
        using var game = new Game("click Settings", "click Bloom", "click Back", "click Quit");
        Assert.True(Application.isQuitting);
        Assert.False(JsonUtility.FromJson<SettingData>(File.ReadAllText(game.Folder + "/Settings.json")).bloom);
    }

    [Fact]
    public void Job07_SettingsAreAppliedThroughChangeSettings()
    {
        // The slide, type and choose lines name a control and then a value or an option index;
        // each value must reach both the settings and the system it drives.
        using var game = new Game("click Settings", "click Vignette", "slide Master Volume -20", "type Pixel Light Count 7", "choose Difficulty 0", "choose Health 2");
        SettingData settings = Game.Manager.settings;
        Assert.False(settings.vignette);
        Assert.Contains("Vignette: FALSE", game.Output);
        Game.Manager.postProcessing.profile.TryGetSettings(out UnityEngine.Rendering.PostProcessing.Vignette vignette);
        Assert.False(vignette.enabled.value);
        SoundManager.sound.mixer.GetFloat("Master Volume", out float volume);
        Assert.Equal(-20, volume);
        Assert.Equal(7, QualitySettings.pixelLightCount);
        Assert.Same(Game.Manager.difficulties[0], Game.Manager.difficulty);
        Assert.Equal(2, settings.healthBar);
    }

    [Fact]
    public void Job08_MenuManagerShowsOneMenu()
    {
        using var game = new Game("click Settings");
        var menu = Game.Find<Menus.MenuManager>();
        // Settings shows menus[1] only, the two virtual cameras read priorities 9 and 10 in child
        // order, and the menu stands at x 20 until Back returns it to 0.
        Assert.False(menu.menus[0].activeSelf);
        Assert.True(menu.menus[1].activeSelf);
        Assert.Equal(new[] { 9, 10 }, menu.cameraParent.GetComponentsInChildren<Cinemachine.CinemachineVirtualCamera>().Select(c => c.Priority));
        Assert.Equal(20, menu.transform.position.x);
        game.Run("click Back");
        Assert.True(menu.menus[0].activeSelf);
        Assert.Equal(0, menu.transform.position.x);
    }

    [Fact]
    public void Job09_PauseMenuPausesSavesAndLeaves()
    {
        using var game = new Game("click New", "wait 5", "press Cancel");
        // Pause sets timeScale to 0 and hides the health HUD; Restart must reload the level with a
        // new GameGuiManager and time running, and Main Menu sets the animator's Skip flag.
        Assert.True(Game.Find<Menus.PauseMenuManager>().IsPaused);
        Assert.Equal(0, Time.timeScale);
        Assert.False(Game.Gui.health.gameObject.activeInHierarchy);
        game.Run("press Cancel");
        Assert.Equal(1, Time.timeScale);
        game.Run("press Cancel", "click Resume");
        Assert.False(Game.Find<Menus.PauseMenuManager>().IsPaused);
        GameGuiManager gui = Game.Gui;
        game.Run("press Cancel", "click Restart", "wait 3");
        Assert.NotSame(gui, Game.Gui);
        Assert.Equal("LEVEL TUTORIAL", SceneManager.GetActiveScene().name);
        Assert.Equal(1, Time.timeScale);
        game.Run("press Cancel", "click Main Menu", "wait 3");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.True(Game.Manager.mainMenuAnim.GetBool("Skip"));
    }

    [Fact]
    public void Job10_DynamicDifficultyFollowsWinsAndDeaths()
    {
        using var game = new Game("click New", "wait 5");
        // GoToLevel and a FadeTo started directly on the HUD with a scene name each count one win,
        // and after two wins the enemy health multiplier is 1.5.
        Game.Find<NextLevel>().GoToLevel();
        game.Run("wait 200");
        Assert.Equal(1, Game.Data.wins);
        Game.Gui.StartCoroutine(Game.Gui.FadeTo(1, 0.25f, Color.black, "LEVEL TUTORIAL"));
        game.Run("wait 200");
        Assert.Equal(2, Game.Data.wins);
        Assert.Equal(1.5f, Game.Manager.difficulty.enemyHealthMultiplier);
    }

    [Fact]
    public void Job11_HudShowsPlayerState()
    {
        using var game = new Game("click New", "wait 5");
        Game.Data.health = 40;
        Game.Data.keys = 2;
        Game.Data.reputation = 7;
        Game.Data.gun = 0;
        Game.Data.ammo[0] = 32;
        Game.Data.ammoInClip[0] = 4;
        Game.Manager.settings.showAmmoAsClips = true;
        game.Run("press 2", "wait 1");
        // With 40 health the fill is 40 / 100 = 0.4 and the damage overlay alpha is 0.75 - 40 ×
        // 0.01333 ≈ 0.217.
        Assert.Equal(0.4f, Game.Gui.health.fillAmount, 3);
        Assert.Equal(0.75f - 40 * 0.01333f, Game.Gui.damage.color.a, 3);
        Assert.Contains("Keys: x 2", game.Output);
        Assert.Contains("Reputation: 7", game.Output);
        // With showAmmoAsClips on, 32 rounds show as 2, matching the clip of 16 that Job15 fills
        // for gun 0.
        Assert.Equal("2", Game.Gui.ammoText.text);
        Assert.Equal("4", Game.Gui.ammoInClipText.text);
        Assert.Same(Game.Manager.guns[0].itemSprite, Game.Gui.item.sprite);
        Assert.Equal(1, Game.Gui.currentCamera);
        Game.Manager.settings.healthBar = 1;
        game.Run("wait 1");
        Assert.True(Game.Gui.health2.gameObject.activeSelf && !Game.Gui.health.gameObject.activeSelf);
        game.Run("wait 150");
        Assert.False(Game.Gui.dark.gameObject.activeSelf);
    }
}
