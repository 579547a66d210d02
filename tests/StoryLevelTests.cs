/*
 * Plays story level 1 from the main menu and checks its start pod, pausing, checkpoints, falls and
 * the win. Play loads the level and returns the pod. Open ends the pod animation and returns the
 * robot once it has slid out, and Started runs both in order. PiecesTests also calls Started and
 * Open.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StoryLevelTests : GameTest
{
    // The main menu's first story entry is clicked: story level 1 loads and its start pod holds the robot.
    static GameObject Play()
    {
        Load("main_menu");
        Find<load_button>().Click();
        Frames(2);
        return Find<level_start>().gameObject;
    }

    // The pod's opening animation ends, the robot slides out and play begins.
    internal static GameObject Open()
    {
        Find<level_start>().SendMessage("AnimationStop");
        // 2.1 s covers the slide out, which the first test below times at about 2 s.
        Host.Run(2.1f);
        return GameObject.FindGameObjectWithTag("Player");
    }

    internal static GameObject Started()
    {
        Play();
        return Open();
    }

    [Fact]
    public void a_story_level_loads_and_the_pod_slides_the_robot_out_before_pausing_is_allowed()
    {
        GameObject pod = Play();
        GameObject bot = GameObject.FindGameObjectWithTag("Player");
        Assert.Equal("story_level", SceneManager.GetActiveScene().name);
        Assert.NotNull(Find<check_point_trigger>());
        Assert.Equal(new Vector3(3, 0, 0), GameObject.FindGameObjectWithTag("battery").transform.position);
        // The robot starts inside the pod at z 2: kinematic, its light off, with the bot_off
        // material.
        Assert.Equal(new Vector3(0, 0, 2), bot.transform.position);
        Assert.Equal(bot.transform.position, pod.transform.position);
        Assert.True(pod.GetComponent<Animator>().GetBool("open"));
        Assert.True(pod.GetComponent<AudioSource>().isPlaying);
        Assert.True(bot.GetComponent<Rigidbody>().isKinematic);
        Assert.False(bot.GetComponentInChildren<Light>().enabled);
        Assert.StartsWith("bot_off", bot.GetComponentInChildren<SkinnedMeshRenderer>().material.name);
        // While the pod is opening, Escape does not pause.
        Key(KeyCode.Escape);
        Assert.False(Gui("pause").activeSelf);

        pod.SendMessage("AnimationStop");
        Assert.Equal("start_voice", pod.GetComponent<AudioSource>().lastOneShot.name);
        // After 1 s the robot is between z 1.5 and 0.5. By 2.1 s it is at 0 with physics, light
        // and the bot_on material on, and Escape now pauses.
        Host.Run(1f);
        Assert.InRange(bot.transform.position.z, 0.5f, 1.5f);
        Host.Run(1.1f);
        Assert.Equal(0, bot.transform.position.z, 3);
        Assert.False(bot.GetComponent<Rigidbody>().isKinematic);
        Assert.True(bot.GetComponentInChildren<Light>().enabled);
        Assert.StartsWith("bot_on", bot.GetComponentInChildren<SkinnedMeshRenderer>().material.name);
        Key(KeyCode.Escape);
        Assert.True(Gui("pause").activeSelf);
        NoErrors();
    }

    [Fact]
    public void escape_pauses_and_resumes_everything_settings_and_main_menu_from_the_pause_window()
    {
        GameObject bot = Started();
        Rigidbody bat = GameObject.FindGameObjectWithTag("battery").GetComponent<Rigidbody>();
        Assert.False(bat.isKinematic);
        // Pausing makes the robot and the battery kinematic and stops the robot's animator;
        // resuming undoes both.
        Key(KeyCode.Escape);
        Assert.True(Gui("pause").activeSelf);
        Assert.True(bot.GetComponent<Rigidbody>().isKinematic);
        Assert.True(bat.isKinematic);
        Assert.Equal(0, bot.GetComponent<Animator>().speed);
        Key(KeyCode.Escape);
        Assert.False(Gui("pause").activeSelf);
        Assert.False(bot.GetComponent<Rigidbody>().isKinematic);
        Assert.False(bat.isKinematic);

        Key(KeyCode.Escape);
        story_level s = Find<story_level>();
        // The settings panel replaces the pause window. Escape while settings are open leaves the
        // game paused, and closing settings shows the pause window again.
        s.OpenSettings();
        GameObject settings = Find<settings_manager>().transform.Find("settings").gameObject;
        Assert.True(settings.activeSelf);
        Assert.False(Gui("pause").activeSelf);
        Key(KeyCode.Escape);
        Assert.True(bat.isKinematic);
        Find<settings_manager>().CloseSettings();
        Assert.False(settings.activeSelf);
        Assert.True(Gui("pause").activeSelf);
        s.Resume();
        Assert.False(Gui("pause").activeSelf);
        Assert.False(bat.isKinematic);

        // LoadMainMenu takes effect one frame later.
        s.LoadMainMenu();
        Frames(1);
        Assert.Equal("main_menu", SceneManager.GetActiveScene().name);
        NoErrors();
    }

    [Fact]
    public void battery_in_the_finish_wins_and_opens_the_next_level_a_fall_returns_to_the_lit_checkpoint()
    {
        GameObject bot = Started();
        Collider bc = bot.GetComponent<Collider>();
        GameObject death = Find<death_trigger>().gameObject;
        // With no checkpoint lit, a fall puts the robot back at the origin.
        bot.transform.position = new Vector3(5, -40, 0);
        death.SendMessage("OnTriggerEnter", bc);
        Assert.Equal(Vector3.zero, bot.transform.position);

        check_point_trigger cp = Find<check_point_trigger>();
        // A copy of the checkpoint is placed under the root; entering the copy and then cp leaves
        // only cp's hologram lit.
        GameObject other = Object.Instantiate(cp.gameObject, GameObject.FindGameObjectWithTag("root").transform);
        other.transform.position = new Vector3(9, 2, 0);
        other.SendMessage("OnTriggerEnter", bc);
        cp.SendMessage("OnTriggerEnter", bc);
        Assert.True(cp.transform.Find("hologram").gameObject.activeSelf);
        Assert.False(other.transform.Find("hologram").gameObject.activeSelf);
        Assert.True(cp.GetComponent<AudioSource>().isPlaying);
        bot.transform.position = new Vector3(5, -40, 0);
        death.SendMessage("OnTriggerEnter", bc);
        // The next fall returns the robot to the lit checkpoint's position.
        Assert.Equal(cp.transform.position, bot.transform.position);

        GameObject fin = GameObject.FindGameObjectWithTag("finish");
        GameObject bat = GameObject.FindGameObjectWithTag("battery");
        // The battery in the finish becomes kinematic and brings four energy_effects, and from
        // then on Escape does not pause.
        fin.SendMessage("OnTriggerEnter", bat.GetComponent<Collider>());
        Assert.True(bat.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(4, Object.FindObjectsOfType<energy_effect>().Length);
        Key(KeyCode.Escape);
        Assert.False(Gui("pause").activeSelf);
        // The win window appears between 2.8 and 3.1 s, and CurLevel becomes 2, the level after
        // this one.
        Host.Run(2.8f);
        Assert.False(Gui("level_win").activeSelf);
        Host.Run(0.3f);
        Assert.True(Gui("level_win").activeSelf);
        Assert.Equal(2, PlayerPrefs.GetInt("CurLevel"));
        NoErrors();
    }

    [Fact]
    public void Only_the_battery_wins_only_the_robot_falls_or_lights_a_checkpoint_and_a_replayed_level_keeps_CurLevel()
    {
        // CurLevel starts above this level.
        PlayerPrefs.SetInt("CurLevel", 5);
        GameObject bot = Started(), bat = GameObject.FindGameObjectWithTag("battery");
        GameObject cp = Find<check_point_trigger>().gameObject;
        bot.transform.position = new Vector3(1, 1, 0);
        // The robot in the finish, and the battery in the death trigger or the checkpoint, are all
        // ignored.
        GameObject.FindGameObjectWithTag("finish").SendMessage("OnTriggerEnter", bot.GetComponent<Collider>());
        Find<death_trigger>().SendMessage("OnTriggerEnter", bat.GetComponent<Collider>());
        cp.SendMessage("OnTriggerEnter", bat.GetComponent<Collider>());
        Assert.Equal(new Vector3(1, 1, 0), bot.transform.position);
        Assert.False(cp.transform.Find("hologram").gameObject.activeSelf);
        Assert.Empty(Object.FindObjectsOfType<energy_effect>());
        Host.Run(3.5f);
        Assert.False(Gui("level_win").activeSelf);
        GameObject.FindGameObjectWithTag("finish").SendMessage("OnTriggerEnter", bat.GetComponent<Collider>());
        Host.Run(3.1f);
        Assert.True(Gui("level_win").activeSelf);
        // CurLevel stays 5 instead of dropping to 2.
        Assert.Equal(5, PlayerPrefs.GetInt("CurLevel"));
        NoErrors();
    }
}
