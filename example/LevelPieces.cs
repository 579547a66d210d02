using UnityEngine;
using B = Build;

/// <summary>
/// The objects every level scene (editor and story_level) shares, as the scripts find them: the robot,
/// the battery, the finish, the level root with its grid, the death trigger, the cameras and the light.
/// Art and sounds are placeholders.
/// </summary>
public static class LevelPieces
{
    public static void Build(GameObject gui)
    {
        Robot();

        GameObject bat = B.Obj("battery", "battery");
        bat.transform.position = new Vector3(3, 0, 0);
        bat.AddComponent<BoxCollider>();
        bat.AddComponent<Rigidbody>().isKinematic = true;
        bat.AddComponent<phy_obj>().can_change_physics = false;
        Fixed(bat, true);

        GameObject fin = B.Obj("finish", "finish");
        fin.transform.position = new Vector3(6, 0, 0);
        fin.AddComponent<BoxCollider>().isTrigger = true;
        fin.AddComponent<AudioSource>().clip = new AudioClip("finish", 2f);
        for (int i = 1; i <= 4; i++)
        {
            B.Child(fin, "ep/" + i).transform.localPosition = new Vector3(i % 2 - 0.5f, 1, i / 3 - 0.5f);
        }
        fin.AddComponent<level_end>().en_effect = Prefabs.EnergyEffect();
        Fixed(fin, true);

        // The grid follows the root it is a child of. ball_voice sits under the root too: the Pause
        // message that starts and stops its lines reaches the robot only by SendMessage, and the root's
        // children by BroadcastMessage; settings_manager finds its own AudioSource by the component.
        GameObject root = B.Obj("level", "root");
        GameObject grid = B.Child(root, "grid");
        grid.tag = "grid";
        grid.AddComponent<MeshRenderer>();
        grid.AddComponent<grid>();
        GameObject voice = B.Child(root, "voice");
        voice.AddComponent<AudioSource>();
        ball_voice bv = voice.AddComponent<ball_voice>();
        bv.hit_sounds = new[] { new AudioClip("hit", 1f) };
        bv.happy_sounds = new[] { new AudioClip("happy", 1f) };
        bv.netral_sounds = new[] { new AudioClip("neutral", 1f) };

        // Layer 2 (Ignore Raycast): the editor's clicks pass it, as they find no obj_info there.
        GameObject death = B.Obj("death_trigger");
        death.layer = 2;
        death.transform.position = new Vector3(0, -20, 0);
        BoxCollider dc = death.AddComponent<BoxCollider>();
        dc.isTrigger = true;
        dc.size = new Vector3(1000, 1, 100);
        death.AddComponent<AudioSource>().clip = new AudioClip("fall", 1f);
        death.AddComponent<death_trigger>();

        GameObject cam = B.Obj("Main Camera", "MainCamera");
        cam.transform.position = new Vector3(0, 0, -10);
        cam.AddComponent<Camera>();
        cam.AddComponent<camera_folow>();
        B.Add<Camera>(cam, "Camera");

        GameObject screen = B.Obj("screen_cam", "screen_cam");
        screen.transform.position = new Vector3(0, 0, -10);
        screen.AddComponent<Camera>();

        B.Obj("light", "light").AddComponent<Light>();
    }

    /// <summary>
    /// Kinematic until play starts, so keys only pan the camera in the editor.
    /// </summary>
    static void Robot()
    {
        GameObject bot = B.Obj("robot", "Player");
        bot.AddComponent<BoxCollider>();
        bot.AddComponent<Rigidbody>().isKinematic = true;
        bot.AddComponent<Animator>();
        AudioSource aud = bot.AddComponent<AudioSource>();
        aud.clip = new AudioClip("engine", 1f);
        aud.loop = true;
        B.Add<SkinnedMeshRenderer>(bot, "body");
        B.Add<Light>(bot, "light");

        GameObject cacher = B.Child(bot, "cacher");
        cacher.transform.localPosition = new Vector3(0, -0.75f, 0);
        cacher.AddComponent<Rigidbody>().isKinematic = true;
        cacher.AddComponent<BoxCollider>().isTrigger = true;
        cacher.AddComponent<object_cacher>().cach_light = B.Add<MeshRenderer>(cacher, "light");

        // Layer 2 (Ignore Raycast), as the death trigger: the editor's clicks pass its wide trigger.
        GameObject magnet = B.Child(bot, "magnet");
        magnet.layer = 2;
        magnet.AddComponent<ParticleSystem>();
        SphereCollider mc = magnet.AddComponent<SphereCollider>();
        mc.isTrigger = true;
        mc.radius = 3;
        magnet.AddComponent<bot_magnet>();

        bot_control bc = bot.AddComponent<bot_control>();
        bc.lock_sound = new AudioClip("lock", 0.5f);
        bc.unlock_sound = new AudioClip("unlock", 0.5f);
        bc.cach_red = new Material(Shader.Find("Standard")) { name = "cach_red" };
        bc.cach_green = new Material(Shader.Find("Standard")) { name = "cach_green" };
        bc.cach_transparent = new Material(Shader.Find("Standard")) { name = "cach_transparent" };
        bc.on_material = new Material(Shader.Find("Standard")) { name = "bot_on" };
        bc.off_material = new Material(Shader.Find("Standard")) { name = "bot_off" };
        Fixed(bot, false);
    }

    /// <summary>
    /// The editor picks, moves and undoes the robot, battery and finish like pieces, but never deletes or
    /// duplicates them; their ids are their tags.
    /// </summary>
    static void Fixed(GameObject g, bool rotatable)
    {
        obj_info info = g.AddComponent<obj_info>();
        info.hide = true;
        info.deletable = false;
        info.can_duplicate = false;
        info.scalable = false;
        info.rotatable = rotatable;
        g.AddComponent<obj_id>().id = g.tag;
    }
}
