/*
 * Starts from the splash scene and checks the switch to the main menu after two seconds. Each
 * shared manager must exist exactly once after the switch, and quitting must write atch.dat to the
 * data directory.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void splash_loads_main_menu_after_two_seconds_keeping_the_shared_objects_once()
    {
        Host.LoadFirstScene("splash");
        // At 1.9 s the splash is still active; at 2.1 s main_menu is.
        Host.Run(1.9f);
        Assert.Equal("splash", SceneManager.GetActiveScene().name);
        Host.Run(0.2f);
        Assert.Equal("main_menu", SceneManager.GetActiveScene().name);
        Assert.Single(Object.FindObjectsOfType<localizator>());
        Assert.Single(Object.FindObjectsOfType<settings_manager>());
        Assert.Single(Object.FindObjectsOfType<joystic_manager>());
        Assert.Single(Object.FindObjectsOfType<steam_atchvments>());
        Assert.Single(Object.FindObjectsOfType<music_manager>());
        Assert.NotNull(Find<main_menu>());
        Application.Quit();
        Assert.True(File.Exists(Path.Combine(data, "atch.dat")));
        NoErrors();
    }
}
