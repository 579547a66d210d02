/*
 * Drives the editor's undo and redo with Ctrl+Z, Ctrl+X and the UndoRedo handler behind the
 * buttons, then checks where the box ends up and whether the undo and redo buttons are shown.
 * EditorTests helpers, aliased as E, place, click and drag objects. Box returns the one obj_info
 * named "box", or null when it is gone.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using E = EditorTests;

/// <summary>
/// The editor's undo and redo and the step rules they rest on.
/// </summary>
public class UndoTests : GameTest
{
    static GameObject Undo { get { return Gui("editor/controls/panel/panel_undo/undo"); } }

    static GameObject Redo { get { return Gui("editor/controls/panel/panel_undo/redo"); } }

    static void Ctrl(KeyCode k)
    {
        Input.Press(KeyCode.LeftControl);
        Key(k);
        Input.Release(KeyCode.LeftControl);
    }

    static void Button(int dir)
    {
        // -1 undoes and 1 redoes.
        E.Ed.UndoRedo(dir);
        Frames(1);
    }

    /// <summary>
    /// SingleOrDefault throws when two objects are named box, so each lookup also checks there is
    /// at most one.
    /// </summary>
    static GameObject Box { get { return Object.FindObjectsOfType<obj_info>().SingleOrDefault(i => i.name == "box")?.gameObject; } }

    [Fact]
    public void keys_and_buttons_undo_and_redo_create_move_rotate_scale_and_delete()
    {
        Load("editor");
        Assert.False(Undo.activeSelf);
        Assert.False(Redo.activeSelf);
        E.Ed.EditAfterCreate(true);
        E.Place("box", -8, 4);
        Assert.True(Undo.activeSelf);
        Assert.False(Redo.activeSelf);
        // the move drag is let go in the frame the mouse moves
        Input.MoveMouse(E.At(1.5f, 0));
        Input.PressMouse(0);
        Frames(1);
        Input.MoveMouse(E.At(1.5f, 0) + new Vector3(40, 0, 0));
        Input.ReleaseMouse(0);
        Frames(1);
        E.Drag(3.5f, 0, 40);
        E.Ed.RotateObjectToNinety();
        E.Ed.RemoveEditableObject();
        Frames(1);
        Assert.Null(Box);

        // The first undo brings back the deleted box with its last position and scale.
        Ctrl(KeyCode.Z);
        E.Near(new Vector3(1, 0, 0), Box.transform.position);
        E.Near(new Vector3(2, 1, 1), Box.transform.localScale);
        Assert.True(Redo.activeSelf);
        Ctrl(KeyCode.Z);
        Assert.Equal(0f, Box.transform.eulerAngles.z, 2);
        Ctrl(KeyCode.Z);
        Assert.Equal(Vector3.one, Box.transform.localScale);
        Ctrl(KeyCode.Z);
        E.Near(Vector3.zero, Box.transform.position);
        Ctrl(KeyCode.Z);
        Assert.Null(Box);
        Assert.False(Undo.activeSelf);

        // Ctrl+X redoes, first recreating the box at the origin.
        Ctrl(KeyCode.X);
        E.Near(Vector3.zero, Box.transform.position);
        Button(1);
        E.Near(new Vector3(1, 0, 0), Box.transform.position);
        Button(1);
        Button(1);
        // The move and scale steps are redone first; the rotation comes next.
        Assert.Equal(90f, Box.transform.eulerAngles.z, 2);
        Button(-1);
        Assert.Equal(0f, Box.transform.eulerAngles.z, 2);
        Button(1);
        Button(1);
        Assert.Null(Box);
        Assert.True(Undo.activeSelf);
        Assert.False(Redo.activeSelf);
        NoErrors();
    }

    [Fact]
    public void Undo_at_the_first_step_and_redo_at_the_last_do_nothing_and_a_new_step_drops_undone_ones()
    {
        Load("editor");
        Button(-1);
        Button(1);
        GameObject box = E.Place("box", -8, 4);
        Button(1);
        Assert.Same(box, Box);
        Button(-1);
        Button(-1);
        Assert.Null(Box);
        // Placing the sphere after two undos drops the undone box steps, so redo is hidden.
        E.Place("sphere", -8, 4);
        Assert.False(Redo.activeSelf);
        Button(-1);
        Assert.False(Undo.activeSelf);
        Button(1);
        Button(1);
        // Of the two redos, the first recreates the sphere and the second finds nothing, so only
        // the sphere remains.
        Assert.Null(Box);
        Assert.Single(E.Root.GetComponentsInChildren<obj_info>());
        NoErrors();
    }

    [Fact]
    public void A_switch_finds_its_undeleted_target_by_id()
    {
        Load("editor");
        button sw = E.Place("switch", -8, 4).GetComponent<button>();
        GameObject door = E.Place("door", 6.3f, 0.3f);
        Gui("editor/main/switch_edit_buttons").GetComponentInChildren<edit_switch_button>().EditThisButton();
        E.Click(6.3f, 0.7f);
        E.Ed.ApplyEditSwitch();
        E.Ed.GoToRemoveObjects();
        E.Click(6.3f, 0.7f);
        E.Ed.CanselRemoveObjects();
        Assert.True(door == null);

        // Undo recreates the deleted door as a new object, and the switch's link now points to it.
        Ctrl(KeyCode.Z);
        GameObject back = E.Last;
        Assert.Equal("door", back.name);
        Gui("editor/main/switch_edit_buttons").GetComponentInChildren<edit_switch_button>().EditThisButton();
        Assert.Same(back, sw.objs.Single().obj);
        Assert.Same(back, Gui("editor/buttons_controls/panel/scroll/buttons").GetComponentInChildren<switch_obj_info>().target);
        NoErrors();
    }
}
