/*
 * Drives the game through a test host: each test loads a scene, feeds fake keyboard, mouse or
 * trigger input, advances frames or seconds, then asserts on transforms, audio one-shots, GUI
 * objects, achievement state or materials, and ends by calling NoErrors. Three tests share
 * PlayCatLevel, which writes a copy of story level 1 with an added cat into the data folder and
 * starts it from the main menu. The cat test also quits and calls Game.Setup again so state saved
 * on quit is read back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

public class ToolsTests : GameTest
{
    /// <summary>
    /// The band is inclusive and 0.05 wide on each side, so Near(2, 2.04) passes and Near(2, 2.06)
    /// fails.
    /// </summary>
    static void Near(float expected, float actual)
    {
        Assert.InRange(actual, expected - 0.05f, expected + 0.05f);
    }

    // Story level 1 as shipped, plus a cat with the id "cat1"; played from the main menu.
    string PlayCatLevel()
    {
        // The copy is written only when absent, so later calls against the same data folder reuse
        // the file already there.
        string file = Path.Combine(data, "1", "1.lev");
        if (!File.Exists(file))
        {
            var bf = new BinaryFormatter();
            LevelSave level;
            // The shipped level is deserialized and then serialized back, so the copy differs only
            // by the added cat.
            using (var s = File.OpenRead(Path.Combine(Application.streamingAssetsPath, "story_levels/1/1.lev"))) level = (LevelSave)bf.Deserialize(s);
            level.simple_objects.Add(new LevelSimpleObject { name = "cat", id = "cat1", pos_x = 2, pos_y = 2, scale_x = 1, scale_y = 1, scale_z = 1 });
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var s = File.Create(file)) bf.Serialize(s, level);
        }
        Load("main_menu");
        Find<main_menu>().LoadGameLevel(file);
        // Two frames pass after the load request before the caller looks up the level's objects.
        Frames(2);
        return file;
    }

    [Fact]
    public void camera_pans_and_zooms_within_bounds_in_the_editor_and_follows_the_robot_in_play()
    {
        Load("editor");
        Transform cam = Find<camera_folow>().transform;
        Transform bot = GameObject.FindGameObjectWithTag("Player").transform;
        // a right-button drag 5000 px to the right pans the view 100 left, stopped at -50
        Input.MoveMouse(new Vector3(100, 100, 0));
        // Unity numbers the right mouse button 1.
        Input.PressMouse(1);
        Frames(1);
        Input.MoveMouse(new Vector3(5100, 100, 0));
        Frames(1);
        Input.ReleaseMouse(1);
        Input.Press(KeyCode.W);
        Host.Run(2);
        Input.Release(KeyCode.W);
        // Ten seconds after each scroll the depth is checked: scrolling down settles at -30 and
        // scrolling up at -10.
        Input.Scroll(new Vector2(0, -100));
        Host.Run(10);
        Near(-50, cam.position.x);
        Near(2, cam.position.y);
        Near(-30, cam.position.z);
        Input.Scroll(new Vector2(0, 100));
        Host.Run(10);
        Near(-10, cam.position.z);
        // Input in the editor moves only the camera; the robot stays at the origin.
        Assert.Equal(Vector3.zero, bot.position);

        Find<constructor>().TestGame();
        // right for 2 s, then as long left, which stops it
        Input.Press(KeyCode.D);
        Host.Run(2);
        Input.Release(KeyCode.D);
        Input.Press(KeyCode.A);
        Host.Run(2);
        Input.Release(KeyCode.A);
        Host.Run(10);
        // Two seconds right followed by two seconds left still leaves the robot past x = 2.
        Assert.True(bot.position.x > 2);
        Near(bot.position.x, cam.position.x);
        Near(-10, cam.position.z);
        // A dot product above 0.99 puts the robot within about 8 degrees of the camera's forward
        // axis.
        Assert.True(Vector3.Dot(cam.forward, (bot.position - cam.position).normalized) > 0.99f);
        NoErrors();
    }

    [Fact]
    public void voice_says_neutral_lines_at_random_gaps_a_happy_line_on_jump_none_while_paused_or_speaking()
    {
        PlayCatLevel();
        ball_voice voice = Find<ball_voice>();
        AudioSource aud = voice.GetComponent<AudioSource>();
        Assert.Equal("neutral", aud.lastOneShot.name);
        float first = Time.time;
        // Clearing the last one-shot lets the loop below see the next line; the 121-second cap
        // ends the wait if none comes.
        aud.lastOneShot = null;
        while (aud.lastOneShot == null && Time.time < first + 121) Frames(1);
        Assert.Equal("neutral", aud.lastOneShot.name);
        Assert.InRange(Time.time - first, voice.min_time, voice.max_time);

        // nothing in src/ calls Jump (reported); the test calls it
        Host.Run(1);
        voice.Jump();
        Assert.Equal("happy", aud.lastOneShot.name);
        aud.lastOneShot = null;
        voice.Jump();
        // The second Jump comes at once, while the happy line is still playing, so nothing new is
        // played.
        Assert.Null(aud.lastOneShot);
        Host.Run(1);
        voice.SendMessage("SayHit");
        Assert.Equal("hit", aud.lastOneShot.name);
        aud.lastOneShot = null;

        Find<level_start>().SendMessage("AnimationStop");
        Host.Run(3);
        Key(KeyCode.Escape);
        Assert.True(Gui("pause").activeSelf);
        voice.Jump();
        // Jump while the pause GUI is showing plays nothing.
        Assert.Null(aud.lastOneShot);

        // lines skipped while paused do not stop the gaps
        Host.Run(voice.max_time);
        Key(KeyCode.Escape);
        float resumed = Time.time;
        while (aud.lastOneShot == null && Time.time < resumed + voice.max_time + 1) Frames(1);
        Assert.Equal("neutral", aud.lastOneShot.name);
        NoErrors();
    }

    [Fact]
    public void a_collected_cat_sounds_once_is_saved_on_quit_and_is_gone_from_the_next_story_level()
    {
        PlayCatLevel();
        steam_atchvments st = Find<steam_atchvments>();
        AudioSource aud = st.GetComponent<AudioSource>();
        cat c = Find<cat>();
        Collider robot = GameObject.FindGameObjectWithTag("Player").GetComponent<Collider>();
        // The trigger is raised by hand with the robot's collider, as if the robot touched the
        // cat.
        c.SendMessage("OnTriggerEnter", robot);
        Assert.Equal(st.cat_sound, aud.lastOneShot);
        Assert.False(c.GetComponent<MeshRenderer>().enabled);
        aud.lastOneShot = null;
        // A second touch of the same cat plays no sound, so each cat counts once.
        c.SendMessage("OnTriggerEnter", robot);
        Assert.Null(aud.lastOneShot);
        Application.Quit();

        Game.Setup(data);
        PlayCatLevel();
        Assert.NotNull(Find<cat>());
        Host.Run(2.1f);
        // The cat is there at start but gone 2.1 s later, because its id was kept across quit and
        // restart.
        Assert.Null(Find<cat>());

        // a damaged atch.dat gives an empty count
        Application.Quit();
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "atch.dat"), "damaged");
        Game.Setup(data);
        PlayCatLevel();
        Host.Run(2.1f);
        Assert.NotNull(Find<cat>());
        NoErrors();
    }

    [Fact]
    public void twenty_distinct_ids_unlock_each_achievement_with_its_popup_the_workshop_once()
    {
        Load("main_menu");
        steam_atchvments st = Find<steam_atchvments>();
        Animation popup = st.GetComponentInChildren<Animation>();
        UnityEngine.UI.Image ico = st.transform.Find("panel/Image/ico").GetComponent<UnityEngine.UI.Image>();
        // cat calls SetCat and the workshop upload SetLevelToWorkshop; nothing in src/ calls the other three (reported)
        var sets = new Action<obj_id>[] { st.SetBarel, st.SetBox, st.SetSpheres, st.SetCat };
        var names = new[] { "barrels", "boxes", "Spheres", "cats" };
        bool got;
        for (int k = 0; k < 4; k++)
        {
            // Ids cycle through "0" to "18", so 39 calls give only 19 distinct ids and the repeats
            // add nothing.
            for (int i = 0; i < 39; i++)
            {
                obj_id id = new GameObject().AddComponent<obj_id>();
                id.id = (i % 19).ToString();
                sets[k](id);
            }
            Steamworks.SteamUserStats.GetAchievement(names[k], out got);
            Assert.False(got || popup.isPlaying);
            obj_id last = new GameObject().AddComponent<obj_id>();
            last.id = "19";
            // "19" is the twentieth distinct id, which unlocks the achievement and starts the
            // popup.
            sets[k](last);
            Steamworks.SteamUserStats.GetAchievement(names[k], out got);
            Assert.True(got && popup.isPlaying);
            // Each achievement shows the icon at its own index: barrels 0 to cats 3, and the
            // workshop 4.
            Assert.Same(st.icos_images[k], ico.sprite);
            popup.Stop();
        }
        st.SetLevelToWorkshop();
        Assert.True(popup.isPlaying);
        Assert.Same(st.icos_images[4], ico.sprite);
        popup.Stop();
        st.SetLevelToWorkshop();
        // A second workshop upload does not replay the popup.
        Assert.False(popup.isPlaying);
        NoErrors();
    }

    [Fact]
    public void create_back_builds_the_background_under_its_root_and_clears_it()
    {
        Load("editor");
        create_back cb = new GameObject("back").AddComponent<create_back>();
        cb.back_objs = new[] { Host.Prefab("plain"), Host.Prefab("column"), Host.Prefab("row") };
        cb.root_obj = new GameObject("back_root");
        cb.Build();
        Transform root = cb.root_obj.transform;
        // A 20 by 20 grid gives 400 tiles.
        Assert.Equal(400, root.childCount);
        // tile i, j is child i * 20 + j at (-50 + 4i, -50 + 4j, -3): every fifth column, then every fourth row
        Assert.StartsWith("column", root.GetChild(0).name);
        Assert.StartsWith("row", root.GetChild(20).name);
        Assert.StartsWith("plain", root.GetChild(21).name);
        Assert.Equal(new Vector3(-46, -46, -3), root.GetChild(21).position);
        // Child 21 is i = 1, j = 1, at -50 + 4 = -46; child 399 is i = 19, j = 19, at -50 + 76 =
        // 26. Child 0 is a column since 0 is a multiple of 5; child 20 is i = 1, j = 0, a row.
        Assert.Equal(new Vector3(26, 26, -3), root.GetChild(399).position);
        cb.CLear();
        Assert.Equal(0, root.childCount);
        NoErrors();
    }

    [Fact]
    public void fix_ids_gives_every_id_under_the_level_root_a_new_one_on_space()
    {
        Load("editor");
        GameObject root = GameObject.FindGameObjectWithTag("root");
        var ids = new List<obj_id>();
        foreach (string p in new[] { "a", "b", "b/c" })
        {
            // The nested path b/c checks that ids deeper than the root's direct children are
            // renewed too.
            obj_id id = Build.Add<obj_id>(root, p);
            id.id = "same";
            ids.Add(id);
        }
        obj_id outside = new GameObject().AddComponent<obj_id>();
        outside.id = "same";
        new GameObject("fix_ids").AddComponent<fix_ids>();
        // One frame passes so fix_ids is running before Space is pressed.
        Frames(1);
        Key(KeyCode.Space);
        Assert.Equal(3, new HashSet<string>(ids.ConvertAll(i => i.id)).Count);
        Assert.DoesNotContain(ids, i => i.id == "same" || string.IsNullOrEmpty(i.id));
        // An obj_id outside the level root keeps its id.
        Assert.Equal("same", outside.id);
        NoErrors();
    }

    [Fact]
    public void wheel_spins_by_arrow_keys_and_its_clamped_blur_reaches_the_material()
    {
        Load("editor");
        GameObject wheel = new GameObject("wheel");
        wheel.AddComponent<Rigidbody>();
        ExampleWheelController w = wheel.AddComponent<ExampleWheelController>();
        w.acceleration = 1;
        w.motionVectorRenderer = wheel.AddComponent<MeshRenderer>();
        Input.Press(KeyCode.UpArrow);
        // Holding the up arrow for 11 frames spins the wheel to below -9 around x.
        Frames(11);
        Assert.True(wheel.GetComponent<Rigidbody>().angularVelocity.x < -9);
        Near(0.1f, w.motionVectorRenderer.material.GetFloat("_MotionAmount"));
        Frames(30);
        // The blur value stops at 0.25, and holding the down arrow drives it to -0.25.
        Assert.Equal(0.25f, w.motionVectorRenderer.material.GetFloat("_MotionAmount"));
        Input.Release(KeyCode.UpArrow);
        Input.Press(KeyCode.DownArrow);
        Frames(100);
        Assert.Equal(-0.25f, w.motionVectorRenderer.material.GetFloat("_MotionAmount"));
        NoErrors();
    }

    [Fact]
    public void material_factory_caches_one_named_material_per_shader_throws_on_unknown_and_destroys_all()
    {
        Load("editor");
        // Only these two shaders are registered, so the Missing name has no shader and Get throws.
        Shader bloom = Shader.Register("Hidden/Post FX/Bloom");
        Shader.Register("Uber");
        var f = new MaterialFactory();
        Material m = f.Get("Hidden/Post FX/Bloom");
        Assert.Same(m, f.Get("Hidden/Post FX/Bloom"));
        Assert.Same(bloom, m.shader);
        // The name is "PostFX - " plus the last path segment: "Hidden/Post FX/Bloom" gives
        // "Bloom".
        Assert.Equal("PostFX - Bloom", m.name);
        Material u = f.Get("Uber");
        Assert.Equal("PostFX - Uber", u.name);
        Assert.Throws<ArgumentException>(() => f.Get("Hidden/Post FX/Missing"));
        f.Dispose();
        // Unity's == reports destroyed objects as null, so both materials were destroyed by
        // Dispose.
        Assert.True(m == null && u == null);
        NoErrors();
    }
}
