using UnityEngine;
using B = Build;

/// <summary>
/// Resources "objects": a prefab for every piece the editor places, with each child and component its
/// scripts look up, and the energy effect that switches, energy triggers and the finish spawn. Pieces sit
/// on layer 0 (Default) with a BoxCollider for the editor's raycasts; art and sounds are placeholders.
/// Categories: 1 static, 2 dynamic, 3 cubes; name_index is the piece's index in the array.
/// </summary>
public static class Prefabs
{
    static GameObject energy;

    /// <summary>
    /// The energy effect prefab made by the last Objects call.
    /// </summary>
    public static GameObject EnergyEffect()
    {
        return energy;
    }

    public static GameObject[] Objects()
    {
        energy = Host.Prefab("energy_effect");
        energy.AddComponent<LineRenderer>();
        energy.AddComponent<energy_effect>();

        return new[]
        {
            Piece("block", 1, 0), Deform(), Checkpoint(),
            Body("box", 3), Body("barrel", 4, "metal"), Body("sphere", 5), EnergyBlock(),
            Switch(), Door(), Conveyor(), JetEngine(), Magnet(), Laser(), Loader(), EnergyTrigger(), Cat()
        };
    }

    static GameObject Piece(string name, int category, int name_index, string tag = null)
    {
        GameObject g = Host.Prefab(name);
        if (tag != null) g.tag = tag;
        obj_info info = g.AddComponent<obj_info>();
        info.category = category;
        info.name_index = name_index;
        // Pieces are laid in the level's plane, z 0.
        info.use_pos = true;
        g.AddComponent<BoxCollider>();
        g.AddComponent<MeshRenderer>().sharedMaterial = Mat(name);
        return g;
    }

    static void Trigger(GameObject g, Vector3 center, Vector3 size)
    {
        BoxCollider c = g.AddComponent<BoxCollider>();
        c.isTrigger = true;
        c.center = center;
        c.size = size;
    }

    static Material Mat(string name)
    {
        return new Material(Shader.Find("Standard")) { name = name };
    }

    static AudioClip Clip(string name)
    {
        return new AudioClip(name, 1f);
    }

    static GameObject Deform()
    {
        GameObject g = Piece("deform_block", 1, 1);
        Vector3[] verts = new Vector3[8];
        for (int i = 0; i < 8; i++)
        {
            verts[i] = new Vector3(i % 2 - 0.5f, i / 2 % 2 - 0.5f, i / 4 - 0.5f);
        }
        g.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "cube", vertices = verts };
        g.AddComponent<deform>();
        return g;
    }

    static GameObject Checkpoint()
    {
        GameObject g = Piece("checkpoint", 1, 2);
        g.GetComponent<BoxCollider>().isTrigger = true;
        g.AddComponent<AudioSource>().clip = Clip("checkpoint");
        B.Child(g, "hologram");
        g.AddComponent<check_point_trigger>();
        return g;
    }

    // Kinematic until play starts; phy_obj frees it when use_physics is set.
    static GameObject Body(string name, int name_index, string tag = null)
    {
        GameObject g = Piece(name, 3, name_index, tag);
        g.AddComponent<Rigidbody>().isKinematic = true;
        g.AddComponent<phy_obj>();
        return g;
    }

    static GameObject EnergyBlock()
    {
        GameObject g = Body("energy_block", 6);
        g.AddComponent<energy_block>().block_type = BlockType.red;
        return g;
    }

    static GameObject Switchable(string name, int name_index)
    {
        GameObject g = Piece(name, 2, name_index, "switchable");
        B.Add<path_point>(g, "path_point");
        return g;
    }

    /// <summary>
    /// A pressure plate: button finds "trigger_light" only when triggered at Awake, so the prefab starts
    /// triggered and the editor may switch it to plain mode and back.
    /// </summary>
    static GameObject Switch()
    {
        GameObject g = Piece("switch", 2, 7);
        Trigger(g, new Vector3(0, 0.75f, 0), new Vector3(1, 0.5f, 1));
        g.AddComponent<AudioSource>();
        B.Add<MeshRenderer>(g, "trigger_light");
        B.Add<path_point>(g, "path_point");
        button b = g.AddComponent<button>();
        b.use_trigger = true;
        b.triggered = true;
        b.need_energy_path = true;
        b.energy_effect_pref = energy;
        b.on_material = Mat("switch_on");
        b.off_material = Mat("switch_off");
        b.on_light_material = Mat("switch_light_on");
        b.off_light_material = Mat("switch_light_off");
        b.on_sound = Clip("switch_on");
        b.loop_sound = Clip("switch_loop");
        b.off_sound = Clip("switch_off");
        return g;
    }

    static GameObject Door()
    {
        GameObject g = Switchable("door", 8);
        Trigger(g, Vector3.zero, new Vector3(3, 1, 1));
        g.AddComponent<AudioSource>();
        g.AddComponent<Animator>();
        foreach (string s in new[] { "light_left", "light_right" })
        {
            B.Add<MeshRenderer>(g, s);
            on_light l = B.Add<on_light>(g, s);
            l.on_material = Mat("light_on");
            l.off_material = Mat("light_off");
        }
        door d = g.AddComponent<door>();
        d.open_sound = Clip("door_open");
        d.close_sound = Clip("door_close");
        return g;
    }

    static GameObject Conveyor()
    {
        GameObject g = Switchable("conveyor", 9);
        g.AddComponent<AudioSource>().clip = Clip("conveyor");
        B.Add<Rigidbody>(g, "rot").isKinematic = true;
        g.AddComponent<conveyor>().axis = Vector3.forward;
        return g;
    }

    static GameObject JetEngine()
    {
        GameObject g = Switchable("jet_engine", 10);
        Trigger(g, new Vector3(0, 3, 0), new Vector3(1, 5, 1));
        g.AddComponent<AudioSource>().clip = Clip("jet_engine");
        B.Add<rotarion>(g, "blades");
        B.Add<ParticleSystem>(g, "particles");
        g.AddComponent<jet_engine>();
        return g;
    }

    static GameObject Magnet()
    {
        GameObject g = Switchable("magnet", 11);
        Trigger(g, Vector3.zero, new Vector3(6, 6, 2));
        g.AddComponent<magnet>();
        return g;
    }

    /// <summary>
    /// laser reads its parent's sounds in Awake, so it sits on a child; "point" shoots along the piece's
    /// up axis from above its box.
    /// </summary>
    static GameObject Laser()
    {
        GameObject g = Piece("laser", 2, 12);
        g.AddComponent<AudioSource>();
        GameObject beam = B.Child(g, "beam");
        beam.AddComponent<LineRenderer>();
        Transform point = B.Child(beam, "point").transform;
        point.localPosition = new Vector3(0, 0.6f, 0);
        point.localRotation = Quaternion.Euler(-90, 0, 0);
        B.Child(beam, "effect");
        beam.AddComponent<laser>();
        return g;
    }

    static GameObject Loader()
    {
        GameObject g = Switchable("loader", 13);
        GameObject floor = B.Child(g, "floor");
        floor.AddComponent<Rigidbody>().isKinematic = true;
        floor.AddComponent<BoxCollider>();
        B.Add<AudioSource>(g, "sound");
        g.AddComponent<loader>().axis = Vector3.up;
        return g;
    }

    static GameObject EnergyTrigger()
    {
        GameObject g = Piece("energy_trigger", 2, 14);
        Trigger(g, new Vector3(0, 1, 0), Vector3.one);
        g.AddComponent<AudioSource>();
        for (int i = 1; i <= 4; i++)
        {
            B.Child(g, "ep/" + i).transform.localPosition = new Vector3(i % 2 - 0.5f, 0.5f, i / 3 - 0.5f);
        }
        button b = g.AddComponent<button>();
        b.need_change_materials = false;
        b.on_sound = Clip("energy_on");
        b.loop_sound = Clip("energy_loop");
        b.off_sound = Clip("energy_off");
        energy_trigger e = g.AddComponent<energy_trigger>();
        e.energy_type = BlockType.red;
        e.en_effect = energy;
        return g;
    }

    /// <summary>
    /// cat switches off only exact BoxColliders in play, so its pickup trigger is a SphereCollider. No
    /// obj_id: the editor gives one to every piece it creates or loads.
    /// </summary>
    static GameObject Cat()
    {
        GameObject g = Piece("cat", 2, 15);
        g.AddComponent<SphereCollider>().isTrigger = true;
        g.AddComponent<Animation>();
        g.AddComponent<cat>();
        return g;
    }
}
