using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests
{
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
        Assert.Same(Game.Manager.difficulties[2], Game.Manager.difficulty);
        Assert.Contains("Vignette: FALSE", game.Output);
    }
}
