/*
 * Checks that settings_manager's setters reach the objects they control: audio sources, the
 * screen, the post-processing profile, joystic_manager and bot_control. Values must survive a
 * scene load and a restart through settings.sav in the data directory. Sm looks the manager up on
 * each call, and Ctl reaches controls under its settings/settings panel.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SettingsTests : GameTest
{
    static settings_manager Sm()
    {
        return Find<settings_manager>();
    }

    static T Ctl<T>(string path) where T : Component
    {
        return Sm().transform.Find("settings/settings/" + path).GetComponent<T>();
    }

    [Fact]
    public void sliders_scale_sounds_music_and_voice_also_in_the_next_scene()
    {
        Load("editor");
        Sm().SetSoundsVolume(0.5f);
        Sm().SetMusicVolume(0.3f);
        Sm().SetRoboVolume(0.2f);
        // Sounds volume scales the GUI and robot sources, music volume the music_manager, and
        // robot voice volume the ball_voice source.
        Assert.Equal(0.5f, GameObject.FindGameObjectWithTag("GUI").GetComponent<AudioSource>().volume, 3);
        Assert.Equal(0.5f, Find<bot_control>().GetComponent<AudioSource>().volume, 3);
        Assert.Equal(0.3f, Find<music_manager>().GetComponent<AudioSource>().volume, 3);
        Assert.Equal(0.2f, Find<ball_voice>().GetComponent<AudioSource>().volume, 3);
        // After another scene loads, its sources get the same volumes.
        SceneManager.LoadScene("main_menu");
        Frames(3);
        Assert.Equal(0.5f, GameObject.FindGameObjectWithTag("GUI").GetComponent<AudioSource>().volume, 3);
        Assert.Equal(0.3f, Find<music_manager>().GetComponent<AudioSource>().volume, 3);

        // a source kept across scenes is scaled from its own volume, not again at each load
        AudioSource kept = Find<steam_atchvments>().GetComponent<AudioSource>();
        SceneManager.LoadScene("editor");
        Frames(3);
        // With sounds at 0.5 the kept source reads 0.5 after a load, not the 0.25 a second scaling
        // would give; setting 0 and then 1 across a load must end at 1.
        Assert.Equal(0.5f, kept.volume, 3);
        Sm().SetSoundsVolume(0);
        SceneManager.LoadScene("main_menu");
        Frames(3);
        Sm().SetSoundsVolume(1);
        Assert.Equal(1f, kept.volume, 3);
        NoErrors();
    }

    [Fact]
    public void fullscreen_resolutions_from_768_and_effect_toggles()
    {
        Load("main_menu");
        Dropdown res = Ctl<Dropdown>("video/toggles/res");
        // Only resolutions 768 pixels high or more are offered, and index 2, 1920x1080, is
        // selected at start.
        Assert.Equal(new[] { "1024x768", "1366x768", "1920x1080" }, res.options.Select(o => o.text));
        Assert.Equal(2, res.value);
        Sm().SetFullScreen(false);
        Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
        // Choosing index 1 sets 1366x768 and keeps windowed mode.
        Sm().SetResolution(1);
        Assert.Equal(1366, Screen.currentResolution.width);
        Assert.Equal(768, Screen.currentResolution.height);
        Assert.False(Screen.fullScreen);
        PostProcessingProfile p = Sm().pp_profile;
        Sm().SetAntiA(true);
        Sm().SetAO(true);
        Sm().SetMB(true);
        Sm().SetBloom(true);
        Sm().SetCG(true);
        Assert.True(p.antialiasing.enabled && p.ambientOcclusion.enabled && p.motionBlur.enabled && p.bloom.enabled && p.colorGrading.enabled);
        Sm().SetBloom(false);
        Assert.False(p.bloom.enabled);
        NoErrors();
    }

    [Fact]
    public void pad_mappings_reach_joystic_manager_and_a_rebound_key_reaches_the_robot()
    {
        Load("editor");
        // Indexes follow joystic_manager's order Y, B, X, RB, LB, LT, RT, so catch 3 is RB and
        // magnet 6 is RT; camera type 2 is DPad and ball type 0 is LeftStick.
        Sm().SetCamMoveType(2);
        Sm().SetBallMoveType(0);
        Sm().SetCatchButton(3);
        Sm().SetMagnetButton(6);
        joystic_manager jm = Find<joystic_manager>();
        Assert.Equal(InputType.DPad, jm.camera_input_type);
        Assert.Equal(InputType.LeftStick, jm.ball_move_input_type);
        Assert.Equal(JoysticButtons.RB, jm.catch_button);
        Assert.Equal(JoysticButtons.RT, jm.magnet_button);

        GameObject shade = Sm().transform.Find("settings/settings/input_shade").gameObject;
        // Rebinding shows the input shade until a key is pressed; that key then labels the button
        // and becomes bot_control's move_up.
        Sm().SetFWDPB();
        Assert.True(shade.activeSelf);
        Key(KeyCode.I);
        Assert.False(shade.activeSelf);
        Assert.Equal("I", Ctl<Text>("controls/keyboard/fwd/pos/Text").text);
        Assert.Equal(KeyCode.I, Find<bot_control>().move_up);
        NoErrors();
    }

    [Fact]
    public void Escape_while_rebinding_keeps_the_old_key()
    {
        Load("editor");
        Sm().SetCatchAB();
        // Escape cancels: the shade closes and E stays on both the label and the robot.
        Key(KeyCode.Escape);
        Assert.False(Sm().transform.Find("settings/settings/input_shade").gameObject.activeSelf);
        Assert.Equal("E", Ctl<Text>("controls/keyboard/catch/alt/Text").text);
        Assert.Equal(KeyCode.E, Find<bot_control>().catch_alt_button);
        NoErrors();
    }

    [Fact]
    public void applied_settings_are_loaded_at_the_next_start()
    {
        Load("main_menu");
        Sm().SetMusicVolume(0.25f);
        // Sets the toggle as well as the profile, so both can be checked after the restart.
        Ctl<Toggle>("video/toggles/bloom").isOn = true;
        Sm().SetBloom(true);
        // Index 4 is LB.
        Sm().SetMagnetButton(4);
        Sm().SetMagnetPB();
        Key(KeyCode.K);
        // ApplySettings writes settings.sav.
        Sm().ApplySettings();
        Assert.True(File.Exists(Path.Combine(data, "settings.sav")));

        // Game.Setup starts over on the same data directory, so the values can come back only
        // through the saved file.
        Game.Setup(data);
        Load("editor");
        Assert.Equal(0.25f, Ctl<Slider>("audio/music").value);
        Assert.Equal(0.25f, Find<music_manager>().GetComponent<AudioSource>().volume, 3);
        Assert.True(Ctl<Toggle>("video/toggles/bloom").isOn);
        Assert.True(Sm().pp_profile.bloom.enabled);
        Assert.Equal(JoysticButtons.LB, Find<joystic_manager>().magnet_button);
        Assert.Equal(KeyCode.K, Find<bot_control>().magnet_button);
        NoErrors();
    }

    [Fact]
    public void Corrupt_or_empty_settings_file_gives_the_defaults()
    {
        foreach (string text in new[] { "{ not json", "" })
        {
            // Setup runs before each write, so each pass starts afresh with only the bad file
            // present.
            Game.Setup(data);
            File.WriteAllText(Path.Combine(data, "settings.sav"), text);
            Load("editor");
            // Defaults: sounds 1, zoom sensitivity 3, bloom off, forward W, pad magnet X.
            Assert.Equal(1f, Ctl<Slider>("audio/sounds").value);
            Assert.Equal(3f, Ctl<Slider>("controls/keyboard/sens_zoom").value);
            Assert.False(Sm().pp_profile.bloom.enabled);
            Assert.Equal("W", Ctl<Text>("controls/keyboard/fwd/pos/Text").text);
            Assert.Equal(KeyCode.W, Find<bot_control>().move_up);
            Assert.Equal(JoysticButtons.X, Find<joystic_manager>().magnet_button);
            NoErrors();
        }
    }
}
