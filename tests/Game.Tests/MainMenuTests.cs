/*
 * Runs the full scene list from the main menu. Clicking Start and running one frame must make
 * 1level active with a tagged player, and clicking Quit must set the host's quit flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

public class MainMenuTests : GameTest
{
    [Fact]
    public void StartLoadsTheFirstLevel()
    {
        Scenes.AddAll();
        Host.Start();

        Click("Start");
        Frames(1);

        Assert.Equal("1level", SceneManager.GetActiveScene().name);
        Assert.NotNull(GameObject.FindWithTag("Player"));
    }

    [Fact]
    public void QuitSetsTheQuitFlag()
    {
        Scenes.AddAll();
        Host.Start();

        Click("Quit");

        Assert.True(Host.QuitRequested);
    }
}
