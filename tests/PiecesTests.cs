/*
 * Builds small levels in the editor scene one piece at a time, using the same calls the editor's
 * UI makes. It then starts play with TestGame and feeds contacts through Enter by SendMessage,
 * asserting switch state, animator flags, material names, audio clips and rigidbody velocities.
 * Editor loads the scene and returns its constructor. Place takes the root's newest child as the
 * new piece, so pieces are created one at a time and moved before the next click. Link opens the
 * switch window, clicks the target and applies. Several tests check that StopTest brings pieces
 * back to their editor state.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using XInputDotNetPure;
using Xunit;

/// <summary>
/// Pieces run as the editor joins them: created from the palette by a click, placed (the gizmo's drag),
/// linked to switches in the switch window, then Test starts play and contacts arrive as the engine sends them.
/// </summary>
public class PiecesTests : GameTest
{
    static constructor Editor()
    {
        Load("editor");
        return Find<constructor>();
    }

    /// <summary>
    /// Press and release fall on separate frames.
    /// </summary>
    static void Click(Vector3 screen)
    {
        Input.MoveMouse(screen);
        Input.PressMouse(0);
        Frames(1);
        Input.ReleaseMouse(0);
        Frames(1);
    }

    static void ClickOn(GameObject g)
    {
        // Converts the object's world position with the main camera, so the click lands on it.
        Click(Camera.main.WorldToScreenPoint(g.transform.position));
    }

    // The piece's category opens (its animation ends with AnimEnd), its button is chosen, a click at the screen
    // centre creates it; it is then moved off the robot, which would catch later clicks.
    static GameObject Place(string name, float x, float y)
    {
        constructor c = Find<constructor>();
        // First throws if no palette prefab has that name.
        GameObject prefab = c.objs.First(o => o.name == name);
        c.SendMessage("OpenCategory", prefab.GetComponent<obj_info>().category);
        Gui("editor/main").GetComponent<event_translator>().AnimEnd();
        // The palette button is matched by its obj_index into the constructor's objs, not by its
        // label.
        Object.FindObjectsOfType<obj_button>().First(b => c.objs[b.obj_index] == prefab).Click();
        Click(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
        Transform root = GameObject.FindGameObjectWithTag("root").transform;
        // Takes the root's last child as the piece just created.
        GameObject g = root.GetChild(root.childCount - 1).gameObject;
        // Sets the position directly on the transform instead of dragging the gizmo.
        g.transform.position = new Vector3(x, y, 0);
        return g;
    }

    // The switch window: a click on each target links it; its toggle sets the target's start state.
    static void Link(GameObject sw, GameObject target, bool on)
    {
        constructor c = Find<constructor>();
        c.EditSwitch(sw.GetComponent<button>());
        // The click must come first: the switch_obj_info entry is looked up by its target, and
        // First throws when no such entry exists.
        ClickOn(target);
        Object.FindObjectsOfType<switch_obj_info>().First(i => i.target == target).SetDefault(on);
        // Commits the edited links and start states to the switch.
        c.ApplyEditSwitch();
    }

    static string Mat(GameObject g, string child = null)
    {
        // Unity names a material read through Renderer.material with an added (Instance) suffix,
        // so the tests compare names with StartsWith.
        return (child == null ? g : g.transform.Find(child).gameObject).GetComponent<Renderer>().material.name;
    }

    static void Enter(GameObject piece, GameObject other, string msg = "OnTriggerEnter")
    {
        // Calls the piece's handler with the other body's collider, as the engine would; pass
        // OnTriggerExit to report that the body left.
        piece.SendMessage(msg, other.GetComponent<Collider>());
    }

    [Fact]
    public void switch_triggered_and_plain_modes_occupant_destroyed_inside_start_and_reset()
    {
        constructor c = Editor();
        // Four pieces 4 units apart on the line y = -5; box2 is there to give the switch a second
        // occupant.
        GameObject sw = Place("switch", -4, -5), door = Place("door", 0, -5), box = Place("box", 4, -5), box2 = Place("box", 8, -5);
        // The door starts unpowered.
        Link(sw, door, false);
        c.TestGame();
        button b = sw.GetComponent<button>();
        AudioSource aud = sw.GetComponent<AudioSource>();
        Assert.StartsWith("light_off", Mat(door, "light_left"));
        Assert.StartsWith("switch_off", Mat(sw));
        // In its default mode the switch stays on while any body is inside it.
        Enter(sw, box);
        Assert.True(b.is_on);
        Assert.StartsWith("light_on", Mat(door, "light_left"));
        Assert.StartsWith("switch_on", Mat(sw));
        Assert.StartsWith("switch_light_on", Mat(sw, "trigger_light"));
        // Switching on produces exactly one energy_effect.
        Assert.Single(Object.FindObjectsOfType<energy_effect>());
        Assert.Equal("switch_on", aud.clip.name);
        // Just over a second after switching on, the clip has changed from switch_on to
        // switch_loop.
        Host.Run(1.1f);
        Assert.Equal("switch_loop", aud.clip.name);
        Enter(sw, box2);
        // box leaves but box2 is still inside, so the switch stays on.
        Enter(sw, box, "OnTriggerExit");
        Assert.True(b.is_on);
        // box2 is destroyed without any exit message; two frames later the switch finds itself
        // empty and turns off.
        Object.Destroy(box2);
        Frames(2);
        Assert.False(b.is_on);
        Assert.Equal("switch_off", aud.clip.name);
        Assert.StartsWith("light_off", Mat(door, "light_left"));
        Assert.Empty(Object.FindObjectsOfType<energy_effect>());

        // box enters again so the switch is on when play stops; StopTest must still reset it.
        Enter(sw, box);
        c.StopTest();
        Frames(1);
        Assert.False(b.is_on);
        // Outside play the switch's trigger collider is disabled.
        Assert.False(sw.GetComponents<Collider>().First(x => x.isTrigger).enabled);
        Assert.Empty(Object.FindObjectsOfType<energy_effect>());
        c.EditSwitch(b);
        // false selects the mode where each entry toggles the switch and leaving changes nothing:
        // it starts on, an entry turns it off, the exit leaves it off and the next entry turns it
        // on.
        c.SwitchIsSwitchOrTrigger(false);
        // The switch itself starts on at TestGame.
        c.DefaultIsOnSwitch(true);
        c.ApplyEditSwitch();
        c.TestGame();
        Assert.True(b.is_on);
        Assert.True(sw.GetComponents<Collider>().First(x => x.isTrigger).enabled);
        Enter(sw, box);
        Assert.False(b.is_on);
        Enter(sw, box, "OnTriggerExit");
        Assert.False(b.is_on);
        Enter(sw, box);
        Assert.True(b.is_on);
        Assert.StartsWith("light_on", Mat(door, "light_left"));
        NoErrors();
    }

    [Fact]
    public void door_opens_while_powered_and_occupied_by_the_robot_or_a_physics_body_lights_and_reset()
    {
        constructor c = Editor();
        GameObject sw = Place("switch", -4, -5), door = Place("door", 0, -5), box = Place("box", 4, -5);
        GameObject bot = GameObject.FindGameObjectWithTag("Player");
        Link(sw, door, false);
        c.TestGame();
        Animator anim = door.GetComponent<Animator>();
        // The robot is inside the door but the door has no power, so it stays closed with its
        // right light off.
        Enter(door, bot);
        Assert.False(anim.GetBool("Open"));
        Assert.StartsWith("light_off", Mat(door, "light_right"));
        // Powering the door with the robot inside opens it; cutting the power closes it even
        // though the robot is still there.
        Enter(sw, box);
        Assert.True(anim.GetBool("Open"));
        Enter(sw, box, "OnTriggerExit");
        Assert.False(anim.GetBool("Open"));
        Enter(sw, box);
        Assert.True(anim.GetBool("Open"));
        Assert.StartsWith("light_on", Mat(door, "light_right"));
        // box enters before the robot leaves, so the door stays occupied and open; it closes only
        // when box leaves as well.
        Enter(door, box);
        Enter(door, bot, "OnTriggerExit");
        Assert.True(anim.GetBool("Open"));
        Enter(door, box, "OnTriggerExit");
        Assert.False(anim.GetBool("Open"));
        // box enters again so the door is open when play stops; StopTest must clear Open, fire
        // Close and disable the trigger collider.
        Enter(door, box);
        c.StopTest();
        Assert.False(anim.GetBool("Open"));
        Assert.True(anim.GetTrigger("Close"));
        Assert.False(door.GetComponents<Collider>().First(x => x.isTrigger).enabled);
        NoErrors();
    }

    [Fact]
    public void conveyor_rollers_turn_by_direction_while_on_stop_in_pause_and_reset()
    {
        constructor c = Editor();
        GameObject conv = Place("conveyor", 0, -5);
        // Changes the conveyor's direction before play; the rollers then turn toward lower z
        // angles at about one degree per second, so 1 s of play gives about 359.
        Find<change_conveyor_dir>().EditThisButton();
        c.TestGame();
        Host.Run(1f);
        Assert.InRange(conv.transform.Find("rot").localEulerAngles.z, 358.9f, 359.1f);
        c.StopTest();
        // StopTest returns the rollers to zero rotation.
        Assert.Equal(Quaternion.identity, conv.transform.Find("rot").rotation);

        // Saves the level as conv, then reopens it from the user_levels folder of the data
        // directory.
        c.NameInput("conv");
        c.OkSave();
        c.LoadMainMenu();
        Host.Run(3.1f);
        Find<main_menu>().LoadLevelFromWorkshop(Path.Combine(data, "user_levels", "conv"), "conv.lev");
        Frames(2);
        // Opens the start pod; the rollers already turn during its 2.1 s, so z is below 360.
        StoryLevelTests.Open();
        Transform rot = Find<conveyor>().transform.Find("rot");
        float z = rot.localEulerAngles.z;
        Assert.InRange(z, 300f, 359.9f);
        // While paused the angle must not change over 0.5 s; after resuming, 0.5 s must lower it
        // by about half a degree, between 0.45 and 0.6.
        Key(KeyCode.Escape);
        z = rot.localEulerAngles.z;
        Host.Run(0.5f);
        Assert.Equal(z, rot.localEulerAngles.z);
        Key(KeyCode.Escape);
        Host.Run(0.5f);
        Assert.InRange(z - rot.localEulerAngles.z, 0.45f, 0.6f);
        NoErrors();
    }

    [Fact]
    public void jet_engine_pushes_bodies_along_its_up_axis_while_on()
    {
        constructor c = Editor();
        GameObject jet = Place("jet_engine", 0, -5), box = Place("box", 4, -5);
        // Rotated 90 degrees about z, the jet's up axis points along negative x, so the box it
        // pushes must move at -10 on x and 0 on y.
        jet.transform.rotation = Quaternion.Euler(0, 0, 90);
        c.TestGame();
        Transform blades = jet.transform.Find("blades");
        // Turning blades, playing particles and sound show that the unlinked jet runs from the
        // start of play.
        Frames(1);
        Assert.NotEqual(Quaternion.identity, blades.localRotation);
        Assert.True(jet.GetComponentInChildren<ParticleSystem>().isPlaying);
        Assert.True(jet.GetComponent<AudioSource>().isPlaying);
        Rigidbody rb = box.GetComponent<Rigidbody>();
        Enter(jet, box);
        Frames(5);
        Assert.Equal(-10, rb.velocity.x, 3);
        Assert.Equal(0, rb.velocity.y, 3);
        // After the box leaves, its velocity stays at -10.
        Enter(jet, box, "OnTriggerExit");
        Frames(5);
        Assert.Equal(-10, rb.velocity.x, 3);
        c.StopTest();
        // After StopTest the blades stay still over two frames, and particles and sound stop.
        Quaternion q = blades.localRotation;
        Frames(2);
        Assert.Equal(q, blades.localRotation);
        Assert.False(jet.GetComponentInChildren<ParticleSystem>().isPlaying);
        Assert.False(jet.GetComponent<AudioSource>().isPlaying);
        NoErrors();
    }

    [Fact]
    public void magnet_pulls_metal_bodies_while_on()
    {
        constructor c = Editor();
        GameObject sw = Place("switch", -8, -5), mag = Place("magnet", 0, -5), barrel = Place("barrel", 2, -5), box = Place("box", -2, -5);
        // The magnet starts off through its switch.
        Link(sw, mag, false);
        c.TestGame();
        Enter(mag, barrel);
        Enter(mag, box);
        Frames(3);
        // While off, the magnet leaves the barrel at rest.
        Assert.Equal(Vector3.zero, barrel.GetComponent<Rigidbody>().velocity);
        // A copy of the barrel enters and is then destroyed, so the magnet holds a destroyed body
        // when it turns on and must not log errors.
        GameObject spare = Object.Instantiate(barrel);
        Enter(mag, spare);
        Object.Destroy(spare);
        // The box turns the switch on; the barrel, 2 units to the right of the magnet, is pulled
        // at -1 on x, while the box is not pulled.
        Enter(sw, box);
        Frames(5);
        Assert.Equal(-1, barrel.GetComponent<Rigidbody>().velocity.x, 3);
        Assert.Equal(Vector3.zero, box.GetComponent<Rigidbody>().velocity);
        // With its only occupant gone the switch turns off, and the barrel keeps -1.
        Enter(sw, box, "OnTriggerExit");
        Frames(5);
        Assert.Equal(-1, barrel.GetComponent<Rigidbody>().velocity.x, 3);
        NoErrors();
    }

    [Fact]
    public void laser_beam_ends_at_the_first_hit_and_switches_the_hit_object_as_it_changes()
    {
        constructor c = Editor();
        // The switch sits 4 units straight above the laser, and the box starts off to the side at
        // x 4.
        GameObject las = Place("laser", -4, -5), sw = Place("switch", -4, -1), box = Place("box", 4, -5);
        Frames(2);
        // Before play the beam switches nothing.
        Assert.False(sw.GetComponent<button>().is_on);
        c.TestGame();
        Frames(1);
        LineRenderer line = las.GetComponentInChildren<LineRenderer>();
        Assert.True(sw.GetComponent<button>().is_on);
        // The beam ends at y -1.5, below the switch's centre at -1, and the effect object sits on
        // that end point.
        Assert.Equal(-1.5f, line.GetPosition(1).y, 3);
        Assert.Equal(line.GetPosition(1), las.transform.Find("beam/effect").position);
        // Moving the box between them at y -3 cuts the beam at -3.5, and the switch, no longer
        // hit, turns off; moving the box away turns it on again.
        box.transform.position = new Vector3(-4, -3, 0);
        Frames(1);
        Assert.False(sw.GetComponent<button>().is_on);
        Assert.Equal(-3.5f, line.GetPosition(1).y, 3);
        box.transform.position = new Vector3(4, -5, 0);
        Frames(1);
        Assert.True(sw.GetComponent<button>().is_on);
        NoErrors();
    }

    [Fact]
    public void loader_floor_travels_between_min_and_max_waiting_at_each_end()
    {
        constructor c = Editor();
        Transform floor = Place("loader", 0, -5).transform.Find("floor");
        c.TestGame();
        // Measured from the start of play: the floor is down at -13 at 2.8 s and still there at
        // 4.6 s, back at -5 by 7.6 s and still there at 8.6 s, and at 9.6 s it is moving down
        // again, between -6 and -5.1.
        Host.Run(2.8f);
        Assert.Equal(-13, floor.position.y, 3);
        Host.Run(1.8f);
        Assert.Equal(-13, floor.position.y, 3);
        Host.Run(3f);
        Assert.Equal(-5, floor.position.y, 3);
        Host.Run(1f);
        Assert.Equal(-5, floor.position.y, 3);
        Host.Run(1f);
        Assert.InRange(floor.position.y, -6, -5.1f);
        c.StopTest();
        // StopTest puts the floor back at its top, -5.
        Assert.Equal(-5, floor.position.y, 3);
        NoErrors();
    }

    [Fact]
    public void deform_hard_hits_dent_the_mesh_within_max_deform_and_reset_restores_it()
    {
        constructor c = Editor();
        GameObject d = Place("deform_block", -4, -5);
        Vector3[] start = d.GetComponent<MeshFilter>().mesh.vertices;
        c.TestGame();
        // The contact point is the block's corner half a unit out on every axis.
        Vector3 corner = d.transform.position + new Vector3(0.5f, 0.5f, 0.5f);
        // A hit at relative speed 1 leaves the mesh unchanged.
        d.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = Vector3.down, contacts = new[] { new ContactPoint(corner, Vector3.up) } });
        Assert.Equal(start, d.GetComponent<MeshFilter>().mesh.vertices);
        // At speed 10 only vertex 7 moves, from y 0.5 to 0; the first seven vertices must stay as
        // they were.
        d.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = Vector3.down * 10, contacts = new[] { new ContactPoint(corner, Vector3.up) } });
        Vector3[] dented = d.GetComponent<MeshFilter>().mesh.vertices;
        Assert.Equal(new Vector3(0.5f, 0, 0.5f), dented[7]);
        Assert.Equal(start.Take(7), dented.Take(7));
        c.StopTest();
        // StopTest restores the original vertices.
        Assert.Equal(start, d.GetComponent<MeshFilter>().mesh.vertices);
        NoErrors();
    }

    [Fact]
    public void a_matching_energy_block_in_the_energy_trigger_powers_its_switch_leaving_switches_off()
    {
        constructor c = Editor();
        GameObject et = Place("energy_trigger", -4, -5), door = Place("door", 0, -5), blk = Place("energy_block", 4, -5);
        Link(et, door, false);
        c.TestGame();
        // The energy_block's default type matches the trigger: the link is powered, four
        // energy_effects appear, the door's left light turns on and the clip becomes energy_on.
        Enter(et, blk);
        Assert.Equal(4, Object.FindObjectsOfType<energy_effect>().Length);
        Assert.StartsWith("light_on", Mat(door, "light_left"));
        Assert.Equal("energy_on", et.GetComponent<AudioSource>().clip.name);
        Enter(et, blk, "OnTriggerExit");
        // One frame after the block leaves, the effects are gone, the light is off and the clip is
        // energy_off.
        Frames(1);
        Assert.Empty(Object.FindObjectsOfType<energy_effect>());
        Assert.StartsWith("light_off", Mat(door, "light_left"));
        Assert.Equal("energy_off", et.GetComponent<AudioSource>().clip.name);
        NoErrors();
    }

    [Fact]
    public void finish_trigger_draws_the_robot_in_spins_the_bones_hides_it_then_a_win()
    {
        constructor c = Editor();
        GameObject fin = GameObject.FindGameObjectWithTag("finish"), bot = GameObject.FindGameObjectWithTag("Player");
        // Build adds a particle point, then three bones under Armature/root, to the finish; the
        // finish_trigger component is added after them.
        Build.Add<ParticleSystem>(fin, "point").transform.localPosition = Vector3.up;
        Transform bone = Build.Child(fin, "Armature/root/1").transform;
        Build.Child(fin, "Armature/root/2");
        Build.Child(fin, "Armature/root/3");
        finish_trigger f = fin.AddComponent<finish_trigger>();
        c.TestGame();
        Enter(fin, bot);
        // On entry the robot becomes kinematic while it is drawn in.
        Assert.True(bot.GetComponent<Rigidbody>().isKinematic);
        // By 4.2 s the state is animation, the robot is within 0.1 of (6,1,0) and the first bone
        // has turned.
        Host.Run(4.2f);
        Assert.Equal("animation", f.state);
        Assert.InRange((bot.transform.position - new Vector3(6, 1, 0)).magnitude, 0, 0.1f);
        Assert.NotEqual(Quaternion.identity, bone.localRotation);
        // 3.1 s later the state is ready, the robot's mesh is hidden and the particles play; the
        // win window appears only 2.1 s after that.
        Host.Run(3.1f);
        Assert.Equal("ready", f.state);
        Assert.False(bot.GetComponentInChildren<SkinnedMeshRenderer>().enabled);
        Assert.True(fin.GetComponentInChildren<ParticleSystem>().isPlaying);
        Assert.False(Gui("level_win").activeSelf);
        Host.Run(2.1f);
        Assert.True(Gui("level_win").activeSelf);
        NoErrors();
    }

    // A pad in slot one, connected with its D-pad up held, or gone.
    static void Pad(bool up)
    {
        // The connected flag is set to up, so Pad(false) reports the pad as both released and
        // disconnected.
        ButtonState r = ButtonState.Released, u = up ? ButtonState.Pressed : r;
        GamePad.SetState(PlayerIndex.One, new GamePadState(up, new GamePadButtons(r, r, r, r, r, r, r, r, r, r),
            new GamePadDPad(u, r, r, r), new GamePadThumbSticks(), new GamePadTriggers()));
    }

    [Fact]
    public void robot_flies_with_even_thrust_grabs_and_lets_go_pulls_with_its_magnet_keeps_velocity_in_pause()
    {
        GameObject bot = StoryLevelTests.Started();
        Rigidbody body = bot.GetComponent<Rigidbody>();
        AudioSource aud = bot.GetComponent<AudioSource>();
        Input.Press(KeyCode.D);
        Input.Press(KeyCode.W);
        Frames(10);
        Input.Release(KeyCode.D);
        Input.Release(KeyCode.W);
        Frames(1);
        // Each axis gets 0.2 times the square root of 0.5, about 0.1414, so the diagonal thrust
        // has length 0.2, the same as one direction alone, not 0.2 on each axis.
        Assert.Equal(0.2f * Mathf.Sqrt(0.5f), body.velocity.x, 4);
        Assert.Equal(0.2f * Mathf.Sqrt(0.5f), body.velocity.y, 4);
        // Thrust raises the engine pitch above 1; ten frames after release it is lower again.
        float pitch = aud.pitch;
        Assert.True(pitch > 1.001f);
        Frames(10);
        Assert.True(aud.pitch < pitch);

        // Pad up together with keyboard D over ten frames adds the same even diagonal change, so
        // pad and keyboard input make one diagonal of length 0.2.
        Pad(true);
        Input.Press(KeyCode.D);
        Frames(2);
        Vector3 v = body.velocity;
        Frames(10);
        Assert.Equal(0.2f * Mathf.Sqrt(0.5f), body.velocity.x - v.x, 4);
        Assert.Equal(0.2f * Mathf.Sqrt(0.5f), body.velocity.y - v.y, 4);
        Pad(false);
        Input.Release(KeyCode.D);
        Frames(2);

        v = body.velocity;
        // Over ten paused frames the robot does not move, and resuming restores the velocity it
        // had before the pause.
        Key(KeyCode.Escape);
        Vector3 p = bot.transform.position;
        Frames(10);
        Assert.Equal(p, bot.transform.position);
        Key(KeyCode.Escape);
        Assert.Equal(v, body.velocity);

        GameObject bat = GameObject.FindGameObjectWithTag("battery"), cacher = bot.transform.Find("cacher").gameObject;
        // With the battery inside its trigger the cacher's light turns green. Space then joins the
        // battery with a FixedJoint that does not collide with it, turns the light red and plays
        // lock.
        Enter(cacher, bat);
        Assert.StartsWith("cach_green", Mat(cacher, "light"));
        Key(KeyCode.Space);
        FixedJoint fj = cacher.GetComponent<FixedJoint>();
        Assert.Equal(bat.GetComponent<Rigidbody>(), fj.connectedBody);
        Assert.False(fj.enableCollision);
        Assert.StartsWith("cach_red", Mat(cacher, "light"));
        Assert.Equal("lock", aud.lastOneShot.name);
        // A second Space removes the joint, makes the light transparent and plays unlock.
        Key(KeyCode.Space);
        Assert.Null(cacher.GetComponent<FixedJoint>());
        Assert.StartsWith("cach_transparent", Mat(cacher, "light"));
        Assert.Equal("unlock", aud.lastOneShot.name);

        GameObject mag = bot.transform.Find("magnet").gameObject;
        Rigidbody brb = bat.GetComponent<Rigidbody>();
        // As in the magnet piece test, a copy enters the magnet and is destroyed while M is held.
        GameObject spare = Object.Instantiate(bat);
        Enter(mag, spare);
        Enter(mag, bat);
        Input.Press(KeyCode.M);
        Object.Destroy(spare);
        Frames(5);
        Assert.True(mag.GetComponent<ParticleSystem>().isPlaying);
        // A positive dot product means the battery moves toward the robot.
        Assert.True(Vector3.Dot(brb.velocity, bot.transform.position - bat.transform.position) > 0);
        Input.Release(KeyCode.M);
        Frames(1);
        v = brb.velocity;
        Frames(3);
        Assert.False(mag.GetComponent<ParticleSystem>().isPlaying);
        // After M is released the particles stop, and the battery's velocity stays the same over
        // three frames.
        Assert.Equal(v, brb.velocity);
        NoErrors();
    }

    [Fact]
    public void Pieces_ignore_contacts_before_play_bodies_without_physics_other_or_second_energy_blocks_and_deleted_targets()
    {
        constructor c = Editor();
        // Both doors are linked with a start state of on, so they are powered in play; gone is
        // then deleted in remove mode.
        GameObject sw = Place("switch", -8, -5), door = Place("door", -4, -5), gone = Place("door", -8, -2), box = Place("box", 4, -5);
        GameObject et = Place("energy_trigger", 0, -5), red = Place("energy_block", 8, -5), red2 = Place("energy_block", 8, -2), blue = Place("energy_block", 4, -2);
        GameObject bot = GameObject.FindGameObjectWithTag("Player"), cacher = bot.transform.Find("cacher").gameObject;
        blue.GetComponent<energy_block>().block_type = BlockType.blue;
        Link(sw, door, true);
        Link(sw, gone, true);
        c.GoToRemoveObjects();
        ClickOn(gone);
        c.CanselRemoveObjects();
        c.GoToPickForEdit();
        // Pick mode selects box and turns its physics off.
        ClickOn(box);
        c.UsePhysicsChange(false);
        c.ApplyObjToEdit();
        // Before play the door records no entry.
        Enter(door, bot);
        Assert.Empty(door.GetComponent<door>().enter_index);

        c.TestGame();
        // The deleted door is dropped from the switch's targets, leaving one.
        Assert.Single(sw.GetComponent<button>().objs);
        // A body without physics counts for none of switch, door or cacher, even though the door
        // is powered.
        Enter(sw, box);
        Enter(door, box);
        Enter(cacher, box);
        Assert.False(sw.GetComponent<button>().is_on);
        Assert.False(door.GetComponent<Animator>().GetBool("Open"));
        Assert.False(Mat(cacher, "light").StartsWith("cach_green"));
        button eb = et.GetComponent<button>();
        // A blue block does not match the trigger. A red one powers it, and a second red block
        // entering and leaving does not turn it off.
        Enter(et, blue);
        Assert.False(eb.is_on);
        Enter(et, red);
        Enter(et, red2);
        Enter(et, red2, "OnTriggerExit");
        Frames(1);
        Assert.True(eb.is_on);
        Assert.Equal(4, Object.FindObjectsOfType<energy_effect>().Length);
        NoErrors();
    }
}
