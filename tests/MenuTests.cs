/*
 * Drives the main menu through Play: Start adds a click over looping music and switches scene
 * after a delay, and Quit opens GameModes.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests
{
    [Fact]
    public void StartPlaysTheClickAndLoadsTheNextSceneAfterAFifthOfASecond()
    {
        Play.Start("wait 1.5", "click Start");
        AudioSource audio = Play.Get<AudioSource>("MenuManager");
        Assert.True(audio.loop);
        Assert.Equal(new[] { "menu music", "click" }, audio.playing.Select(c => c.name));
        // At 0.15 s the scene is still MainMenu; by 0.25 s, past the delay, build index 1 is
        // active.
        Play.Do("wait 0.15");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Play.Do("wait 0.1");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void QuitLoadsGameModes()
    {
        Play.Start("click Quit", "wait 0.25");
        Assert.Equal("GameModes", SceneManager.GetActiveScene().name);
    }
}
