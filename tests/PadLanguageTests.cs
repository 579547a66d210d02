/*
 * Drives the game through a simulated XInput pad and a forced system language, then checks the
 * effects in the loaded scenes. Pad replaces the whole state of pad slot One at once, so each call
 * releases every button it does not name. Tests call Pad() with no arguments before pressing
 * again, because the catch and magnet inputs react to a new press and not to a button that stays
 * held. The language tests set Application.systemLanguage or the localizator before a scene loads,
 * then read the texts that scene shows.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using XInputDotNetPure;
using Xunit;

public class PadLanguageTests : GameTest
{
    const ButtonState R = ButtonState.Released, P = ButtonState.Pressed;

    // A connected pad in slot One holding button index `held` (joystic_manager's order Y, B, X, RB, LB, LT, RT),
    // the D-pad and the right stick's x as given.
    static void Pad(int held = -1, ButtonState up = R, float rx = 0, ButtonState left = R, ButtonState right = R)
    {
        // Maps a button index to Pressed only when it equals held; the default -1 matches none, so
        // Pad() releases everything. For Pad(2), b(2) is Pressed and b(0), b(1), b(3) and b(4) are
        // Released.
        System.Func<int, ButtonState> b = i => i == held ? P : R;
        GamePad.SetState(PlayerIndex.One, new GamePadState(true,
            new GamePadButtons(R, R, R, R, b(4), b(3), R, b(1), b(2), b(0)), new GamePadDPad(up, R, left, right),
            new GamePadThumbSticks(new GamePadThumbSticks.StickValue(0, 0), new GamePadThumbSticks.StickValue(rx, 0)),
            new GamePadTriggers(held == 5 ? 0.1f : 0, held == 6 ? 0.1f : 0)));
        // Two frames run with the new state before the caller asserts.
        Frames(2);
    }

    [Fact]
    public void pad_pans_the_editor_camera_moves_the_robot_and_works_magnet_and_catch()
    {
        Load("editor");
        Transform cam = Find<camera_folow>().transform;
        Pad(rx: 1);
        Frames(20);
        // A full right-stick tilt held for twenty frames must move the camera to positive x.
        Assert.True(cam.position.x > 0.01f);
        // the D-pad, as set, pans sideways the same way
        Find<settings_manager>().SetCamMoveType(2);
        float x = cam.position.x;
        Pad(left: P);
        Host.Run(1);
        Assert.True(cam.position.x < x - 0.01f);
        x = cam.position.x;
        Pad(right: P);
        Host.Run(1);
        Assert.True(cam.position.x > x + 0.01f);
        Pad();

        // Starts play, so the robot tagged Player now takes the pad input.
        Find<constructor>().TestGame();
        GameObject bot = GameObject.FindGameObjectWithTag("Player");
        Pad(up: P);
        Vector3 v = bot.GetComponent<Rigidbody>().velocity;
        // D-pad up alone must give upward velocity with no sideways part.
        Assert.True(v.y > 0 && v.x == 0);

        ParticleSystem magnet = bot.GetComponentInChildren<bot_magnet>().GetComponent<ParticleSystem>();
        // Index 2 is X in joystic_manager's order, which is the default magnet button, so holding
        // it plays the magnet's particles and releasing it stops them.
        Pad(2);
        Assert.True(magnet.isPlaying);
        Pad();
        Assert.False(magnet.isPlaying);

        GameObject cacher = bot.GetComponentInChildren<object_cacher>().gameObject;
        // Stands in for the engine reporting the battery inside the cacher's trigger, so a catch
        // has something to hold.
        cacher.SendMessage("OnTriggerEnter", GameObject.FindGameObjectWithTag("battery").GetComponent<Collider>());
        Pad(1);
        Frames(5);
        Assert.NotNull(cacher.GetComponent<FixedJoint>());
        // Releasing between the two presses makes the second Pad(1) a new press, which lets the
        // battery go and removes the joint.
        Pad();
        Pad(1);
        Assert.Null(cacher.GetComponent<FixedJoint>());
        NoErrors();
    }

    [Fact]
    public void Pad_buttons_by_settings_index_fire_once_per_press_and_bad_indexes_are_ignored()
    {
        Load("main_menu");
        settings_manager sm = Find<settings_manager>();
        joystic_manager jm = Find<joystic_manager>();
        for (int i = 0; i < 7; i++)
        {
            sm.SetCatchButton(i);
            // Holds a different button first (index 1 when the catch is index 0), so only the
            // chosen index may count as the catch button.
            Pad(i == 0 ? 1 : 0);
            Assert.False(jm.GetCathButtonDown());
            int downs = 0;
            Pad(i);
            // Reads GetCathButtonDown before each of three single-frame steps; the first read
            // follows Pad's own two frames. A count of exactly 1 means down is reported on one
            // frame per press, not for as long as the button is held.
            for (int f = 0; f < 3; f++, Frames(1)) downs += jm.GetCathButtonDown() ? 1 : 0;
            Assert.False(jm.GetCatchButtonUp());
            Pad();
            Assert.True(jm.GetCatchButtonUp());
            Assert.Equal(1, downs);
        }
        // Index 7 is past RT, the last of the seven; catch_button must keep RT from index 6.
        sm.SetCatchButton(7);
        sm.SetCamMoveType(3);
        Assert.Equal(JoysticButtons.RT, jm.catch_button);
        Assert.Equal(InputType.RightStick, jm.camera_input_type);
        NoErrors();
    }

    [Fact]
    public void russian_system_gives_russian_labels_tooltips_and_object_names()
    {
        Application.systemLanguage = SystemLanguage.Russian;
        Load("main_menu");
        Assert.Equal("rus 2", Gui("menu/title").GetComponent<Text>().text);

        UnityEngine.SceneManagement.SceneManager.LoadScene("editor");
        Frames(10);
        // Every palette button under the all list, inactive ones included, must show a Russian
        // object name.
        Assert.All(Gui("editor/main/all").GetComponentsInChildren<obj_button>(true),
            b => Assert.StartsWith("rus_objs ", b.transform.Find("name").GetComponent<Text>().text));
        editor_button_info info = Gui("editor/controls/panel/reset_camera").GetComponent<editor_button_info>();
        RectTransform help = Gui("editor/button_help_window").GetComponent<RectTransform>();
        info.ShowHelp();
        Assert.True(help.gameObject.activeSelf);
        // The help text is rus followed by the button's own name_index.
        Assert.Equal("rus " + info.name_index, help.transform.Find("Text").GetComponent<Text>().text);
        // The help window follows the mouse by the same offset: moving from (100,100) to (300,150)
        // must shift it by (200,50).
        Input.MoveMouse(new Vector3(100, 100, 0));
        Frames(1);
        Vector2 at = help.anchoredPosition;
        Input.MoveMouse(new Vector3(300, 150, 0));
        Frames(1);
        Assert.Equal(new Vector2(200, 50), help.anchoredPosition - at);
        info.HideHelp();
        Assert.False(help.gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void Other_system_languages_fall_back_to_english_and_a_manual_language_wins()
    {
        Application.systemLanguage = SystemLanguage.Unknown;
        Load("main_menu");
        Assert.Equal("en 2", Gui("menu/title").GetComponent<Text>().text);

        Application.systemLanguage = SystemLanguage.English;
        // Game.Setup starts over on the same data directory, and the replaced splash builder sets
        // a manual language before the menu loads.
        Game.Setup(data);
        Host.RegisterScene("splash", () =>
        {
            SplashScene.Build();
            localizator l = Find<localizator>();
            // With auto off, lang_tupe rus must win over the English system language.
            l.auto = false;
            l.lang_tupe = "rus";
        });
        Load("main_menu");
        Assert.Equal("rus 2", Gui("menu/title").GetComponent<Text>().text);
        // The object-name table in use must be the Russian table itself, not a copy of it.
        Assert.Same(Find<localizator>().rus_objs, Find<localizator>().objs_lang);
        NoErrors();
    }
}
