/*
 * Runs a level editor and its play-test mode as one state machine: the string field state decides
 * which mouse and keyboard input Update acts on each frame. Awake gathers scene objects and UI
 * panels by tag and child path, loads the prefab palette and starts a coroutine that builds
 * palette buttons and then enables building. Clicks under root_obj create, pick, remove or link
 * objects, gizmo drags move, rotate and scale the edited object, and each change is recorded with
 * undo_redo. Levels are written with BinaryFormatter under persistentDataPath beside a JPEG
 * preview and read back through static loaders that also take the scene parts as arguments. Saved
 * levels can be sent to the Steam Workshop through workshop_manager, and LevelSaveBinder restricts
 * which types a level file may deserialize into.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Steamworks;

/// <summary>
/// Expects to sit on the GUI root: Awake resolves every editor window with transform.Find relative
/// to this transform, and all sounds play through an AudioSource on the same object.
/// </summary>
public class constructor : MonoBehaviour
{
    /// <summary>
    /// Editor mode compared against string literals in Update and the window handlers, for example
    /// building, edit, move, remove, select_for_edit, edit_button, camera_focus, save, load and
    /// game_test; a value matching none of them leaves Update inert. It stays wait until
    /// FullButtons has built the palette.
    /// </summary>
    [HideInInspector] 
    public string state = "wait";

    /// <summary>
    /// Prefab palette loaded from Resources/objects; obj_button.obj_index points into this array,
    /// and the level loaders find prefabs by comparing saved object names with these prefab names.
    /// </summary>
    public GameObject[] objs;

    /// <summary>
    /// Half-width of the area a gizmo move may reach on x and z; ClampVector keeps positions within
    /// -200..200 with the default.
    /// </summary>
    public int max_level_xz = 200;
    /// <summary>
    /// Half-height for gizmo moves on y; with the default ClampVector keeps y within -100..100.
    /// </summary>
    public int max_level_y = 100;

    private GameObject root_obj;
    /// <summary>
    /// Prefab that a click in building mode instantiates; ChoseObject sets it from the selected
    /// palette button.
    /// </summary>
    private GameObject temp_build_obj;
    /// <summary>
    /// Object currently under the gizmo; GetObjToEdit sets it and ApplyObjToEdit clears it. The
    /// edit actions read it without a null check, so they expect edit mode to be active.
    /// </summary>
    private GameObject obj_to_edit;
    /// <summary>
    /// When true, GetSnapPos rounds x and y to multiples of 0.5 for moves and scales, and rotation
    /// drags turn in 5 degree steps instead of continuously.
    /// </summary>
    public bool snaping;
    /// <summary>
    /// When true, CreateObject opens each new object in edit mode right away.
    /// </summary>
    public bool edit_after_create;
    /// <summary>
    /// When true, DuplicateObject places the copy one unit further along x and z instead of on top
    /// of the source.
    /// </summary>
    public bool move_duplacate;

    //levels

    public string story_folder = "story_levels";
    public string user_folder = "user_levels";
    /// <summary>
    /// File name of the level last saved or loaded; empty means FastSave has to open the save
    /// window to ask for a name.
    /// </summary>
    private string temp_save_file_name = string.Empty;

    //categories
    private int temp_category_index;
    /// <summary>
    /// Animator on the main editor panel; OpenCategory fires its open trigger and SwichCategory
    /// shows the scroll stored in temp_category_index.
    /// </summary>
    private Animator category_animator;
    private GameObject close_category_button;

    //buttons
    public GameObject obj_button;
    /// <summary>
    /// Palette scrolls by index: 0 categories, 1 static, 2 dynamic, 3 cubes; an obj_info.category
    /// value must fall in 0..3 to find its scroll.
    /// </summary>
    private GameObject[] button_scrolls = new GameObject[4];
    /// <summary>
    /// Image of every palette button, kept so ChoseObject can paint all of them normal and only the
    /// chosen one in the select color.
    /// </summary>
    private List<Image> all_buttons = new List<Image>();

    //windows
    private GameObject main_menu_window;
    private GameObject editor_window;
    private GameObject game_test_window;
    private GameObject level_complete_window;
    
    private GameObject editor_main_window;
    private GameObject editor_buttons_controls_window;
    private Toggle editor_buttons_defailt_toggle;
    private GameObject editor_cubes_controls_window;
    private Toggle editor_cubes_control_use_phy_toggle;
    private GameObject editor_get_obj_for_edit_window;

    private GameObject editor_controls_panel_window;
    private Animator editor_controls_panel_anim;

    private GameObject editor_remove_objects_window;
    private GameObject editor_remove_all_question_window;

    private GameObject camera_focus_window;

    private GameObject editor_load_gui;
    private GameObject editor_load_buttons_root;
    public GameObject editor_load_button;

    private GameObject editor_save_gui;
    private GameObject editor_save_input_window;
    private InputField editor_save_input_field;
    private GameObject editor_save_name_allready_window;

    /// <summary>
    /// Extra camera that renders the level preview; it stays inactive except while CaptureScreen
    /// runs.
    /// </summary>
    private Camera screenshot_camera;

    private GameObject editor_send_to_workshop_window;
    private InputField editor_workshop_title_field;
    private InputField editor_workshop_description_field;
    private Toggle editor_workshop_send_as_new;
    private Image editor_workshop_preview_img;

    private GameObject send_to_workshop_shade;
    private GameObject send_to_workshop_ok_window;
    private GameObject send_to_workshop_error_window;
    private GameObject send_to_workshop_error_need_save;

    private GameObject editor_statics_scroll;
    private GameObject editor_dynamics_scroll;
    private GameObject editor_cubes_scroll;

    //loclaize
    private localizator loc;

    public Color button_normal_color;
    public Color button_select_color;

    //controls

    private camera_folow camera_controls;
    
    private Camera main_cam;
    private Camera gizmo_camera;
    public LayerMask gizmo_layer;
    public GameObject gizmo_move;
    /// <summary>
    /// Gizmo instance for obj_to_edit, created by GetObjToEdit; during a move or rotate drag its
    /// transform is copied onto the object every frame.
    /// </summary>
    private GameObject temp_gizmo;
    /// <summary>
    /// Gizmo handle under the mouse, set by CheckGizmo; its type selects move, rotate or scale, and
    /// it is cleared on mouse release.
    /// </summary>
    private gizmo_trigger temp_gizmo_trigger;
    /// <summary>
    /// Normalized screen-space direction of the dragged handle, computed when a drag starts; mouse
    /// deltas are projected onto it.
    /// </summary>
    private Vector3 screen_vector;
    private Vector3 temp_move_vector;
    /// <summary>
    /// Accumulates mouse movement during a snapped rotation until it reaches plus or minus 10,
    /// which triggers a 5 degree step.
    /// </summary>
    private float temp_rot_angle;
    private Vector3 temp_scale_vector;
    /// <summary>
    /// Mouse position from the previous frame of a drag; GetMouseDelta returns the difference and
    /// replaces it.
    /// </summary>
    private Vector3 last_mouse_pos;
    private Vector3 mouse_delta;
    /// <summary>
    /// Multiplier turning projected mouse movement into world units for moves and into degrees for
    /// unsnapped rotations; SetSensitivityGizmos changes it.
    /// </summary>
    private float sensitivity_gizmos = 0.1f;

    //switch builder

    public GameObject conveyor_edit_button;
    private GameObject switch_objs_infos_scroll;
    private GameObject switch_edit_buttons;
    public GameObject switch_edit_button;
    private button switch_for_edit;
    public GameObject switch_obj_button;
    public GameObject switch_line_obj;
    /// <summary>
    /// Line renderers drawn from the switch under edit to each linked object, each paired with its
    /// target so one line can be removed alone.
    /// </summary>
    private List<SwitchLine> switch_lines = new List<SwitchLine>();
    /// <summary>
    /// Original colors of MeshRenderer materials on switchable objects, stored in the order
    /// PaintAllSwitchableObjs visits them so PaintAllSwitchableObjsBack can restore them by
    /// position.
    /// </summary>
    private List<Color> switchable_objs_colors = new List<Color>();
    /// <summary>
    /// Same as the list above for SkinnedMeshRenderer materials, kept separately so each renderer
    /// kind has its own restore counter.
    /// </summary>
    private List<Color> switchable_objs_skined_colors = new List<Color>();

    //grid
    private MeshRenderer grid;
    public LayerMask grid_layer;
    public LayerMask def_layer;

    //ball
    private GameObject ball;
    private bot_control ball_con;

    //undo redo

    undo_redo undo_redo_manager;
    /// <summary>
    /// Undo record under construction; an Init gizmo method fills the old values and the mouse
    /// release in Update fills the new ones before registering it.
    /// </summary>
    private UndoRendo temp_undo;
    private GameObject undo_button;
    private GameObject redo_button;

    //workshop

    private workshop_manager wp_manager;
    private string level_workshop_title;
    private string level_workshop_description;
    /// <summary>
    /// Workshop item id of the level; Invalid means it has no published id, which hides the
    /// send-as-new toggle.
    /// </summary>
    private PublishedFileId_t level_workshop_pid = PublishedFileId_t.Invalid;
    /// <summary>
    /// Level file name used for Workshop uploads; Save and GetWorkshopData set it, and
    /// SendLevelToWorkshop refuses to open its window while it is null.
    /// </summary>
    private string level_workshop_name;

    //loading window
    private GameObject loading_window;

    //audio
    private AudioSource aud;
    public AudioClip click;
    public AudioClip popup;
    public AudioClip anhor_click;
    public AudioClip anhor_click_off;
    public AudioClip create_sound;
    public AudioClip add_obj_to_swith_sound;
    public AudioClip remove_obj_from_switch;
    public AudioClip toggle_sound;

    private GameObject dir_light;

    /// <summary>
    /// Every lookup below throws if its tag or child path is missing, because each result is
    /// dereferenced at once.
    /// </summary>
    void Awake()
    {
        dir_light = GameObject.FindGameObjectWithTag("light");

        aud = GetComponent<AudioSource>();

        wp_manager = FindObjectOfType<workshop_manager>();

        undo_redo_manager = FindObjectOfType<undo_redo>();

        ball = GameObject.FindGameObjectWithTag("Player");
        ball_con = ball.GetComponent<bot_control>();

        camera_controls = FindObjectOfType<camera_folow>();

        grid = GameObject.FindGameObjectWithTag("grid").GetComponent<MeshRenderer>();

        

        // The screenshot camera is fetched while active and then disabled, so it only renders when
        // CaptureScreen switches it on.
        screenshot_camera = GameObject.FindGameObjectWithTag("screen_cam").GetComponent<Camera>();
        screenshot_camera.gameObject.SetActive(false);

        root_obj = GameObject.FindGameObjectWithTag("root");

        // Window paths below are relative to this object and to the editor window, so renaming a
        // child in the hierarchy breaks the matching Find.
        loading_window = transform.Find("loading").gameObject;

        editor_window = transform.Find("editor").gameObject;
        
        
        
        game_test_window = transform.Find("game_test").gameObject;
        level_complete_window = transform.Find("level_win").gameObject;

        editor_main_window = editor_window.transform.Find("main").gameObject;
        category_animator = editor_main_window.GetComponent<Animator>();

        editor_buttons_controls_window = editor_window.transform.Find("buttons_controls").gameObject;
        editor_buttons_defailt_toggle = editor_buttons_controls_window.transform.Find("panel/is_on").GetComponent<Toggle>();

        editor_cubes_controls_window = editor_window.transform.Find("cubes_controls").gameObject;
        editor_cubes_control_use_phy_toggle = editor_cubes_controls_window.transform.Find("use_phy").GetComponent<Toggle>();

        editor_get_obj_for_edit_window = editor_window.transform.Find("get_for_edit").gameObject;

        camera_focus_window = editor_window.transform.Find("camera_focus").gameObject;

        //editor workshop

        editor_send_to_workshop_window = editor_window.transform.Find("send_to_workshop").gameObject;
        editor_workshop_title_field = editor_send_to_workshop_window.transform.Find("window/title_field").GetComponent<InputField>();
        editor_workshop_description_field = editor_send_to_workshop_window.transform.Find("window/description_field").GetComponent<InputField>();
        editor_workshop_send_as_new = editor_send_to_workshop_window.transform.Find("window/send_as_new").GetComponent<Toggle>();
        editor_workshop_preview_img = editor_send_to_workshop_window.transform.Find("window/preview_img").GetComponent<Image>();

        send_to_workshop_shade = editor_window.transform.Find("send_to_workshop_shade").gameObject;
        send_to_workshop_ok_window = editor_window.transform.Find("level_sended_to_workshop").gameObject;
        send_to_workshop_error_window = editor_window.transform.Find("send_error_to_workshop").gameObject;
        send_to_workshop_error_need_save = editor_window.transform.Find("send_error_need_save").gameObject;

        editor_controls_panel_window = editor_window.transform.Find("controls").gameObject;
        editor_controls_panel_anim = editor_window.transform.Find("controls").GetComponent<Animator>();

        undo_button = editor_controls_panel_window.transform.Find("panel/panel_undo/undo").gameObject;
        redo_button = editor_controls_panel_window.transform.Find("panel/panel_undo/redo").gameObject;

        editor_remove_objects_window = editor_window.transform.Find("remove").gameObject;
        editor_remove_all_question_window = editor_window.transform.Find("remove_all").gameObject;

        //editor
        close_category_button = editor_main_window.transform.Find("all/close").gameObject;

        // Order of these four assignments defines the category indices used by obj_info.category
        // and temp_category_index.
        button_scrolls[0] = editor_main_window.transform.Find("all/categories").gameObject;
        button_scrolls[1] = editor_main_window.transform.Find("all/static").gameObject;
        button_scrolls[2] = editor_main_window.transform.Find("all/dynamic").gameObject;
        button_scrolls[3] = editor_main_window.transform.Find("all/cubes").gameObject;

        editor_load_gui = editor_window.transform.Find("load_gui").gameObject;
        editor_load_buttons_root = editor_load_gui.transform.Find("panel/scroll/buttons").gameObject;

        editor_save_gui = editor_window.transform.Find("save_gui").gameObject;
        editor_save_input_window  = editor_save_gui.transform.Find("save_input").gameObject;
        editor_save_input_field = editor_save_input_window.transform.Find("panel/input").GetComponent<InputField>();
        editor_save_name_allready_window = editor_save_gui.transform.Find("name_allready").gameObject;



        switch_objs_infos_scroll = editor_buttons_controls_window.transform.Find("panel/scroll/buttons").gameObject;
        switch_edit_buttons = editor_main_window.transform.Find("switch_edit_buttons").gameObject;

        //localize

        loc = FindObjectOfType<localizator>();

        //getting cams

        main_cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        // The gizmo camera is a child named Camera of the main camera; CheckGizmo raycasts through
        // it so the handles can be picked on their own layer.
        gizmo_camera = main_cam.transform.Find("Camera").GetComponent<Camera>();

        // Prefabs have to be loaded before FullButtons runs, because it iterates objs to build one
        // button per visible prefab.
        LoadObjsList();

        // Started as a coroutine so the palette is built after the first frame ends; until then
        // state stays wait and Update ignores input.
        StartCoroutine(FullButtons());
    }

    /// <summary>
    /// Opens the Workshop send window for the current level, or shows the need-save message when no
    /// level name is known.
    /// </summary>
    public void SendLevelToWorkshop()
    {
        aud.PlayOneShot(click);
        // level_workshop_name is set by Save and by loading a level that stored one, so a new
        // unsaved level goes to the else branch.
        if(level_workshop_name != null)
        {
            aud.PlayOneShot(popup);
            
            

            // Reads the preview JPEG written by CaptureScreen for this level name.
            LoadPreviewWorkshopImg(level_workshop_name);

            editor_controls_panel_window.SetActive(false);
            editor_main_window.SetActive(false);
            state = "send_to_workshop";
            // Placeholder text fills the fields on the first upload; SetTitle and SetDescription
            // replace the stored values as the user edits.
            if (level_workshop_title == null) level_workshop_title = "Title";
            if (level_workshop_description == null) level_workshop_description = "Description";

            editor_workshop_title_field.text = level_workshop_title;
            editor_workshop_description_field.text = level_workshop_description;

            editor_send_to_workshop_window.SetActive(true);

            // The send-as-new choice is offered only when the level already has a published id.
            if (level_workshop_pid == PublishedFileId_t.Invalid)
            {
                editor_workshop_send_as_new.gameObject.SetActive(false);
            }
            else
            {
                editor_workshop_send_as_new.gameObject.SetActive(true);
            }
        }
        else
        {
            send_to_workshop_error_need_save.SetActive(true);
            aud.PlayOneShot(popup);
        }
    }

    /// <summary>
    /// Loads the saved preview of a user level into the Workshop window. The Texture2D(2, 2) is
    /// only a placeholder, since LoadImage resizes it to the decoded JPEG, and the sprite covers
    /// the whole texture with a centered pivot.
    /// </summary>
    void LoadPreviewWorkshopImg(string file_name)
    {
        string pic = Application.persistentDataPath + "/user_levels/" + file_name + "/" + file_name + ".jpg";
        Texture2D tex = new Texture2D(2, 2);
        tex.LoadImage(File.ReadAllBytes(pic));
        Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        editor_workshop_preview_img.sprite = sprite;
    }

    /// <summary>
    /// Starts the upload through workshop_manager and covers the editor with the shade until
    /// SendToWorkshopOk or SendToWorkshopError removes it.
    /// </summary>
    public void SendToWorkshop()
    {
        aud.PlayOneShot(click);

        // With send-as-new off the stored id is passed, otherwise Invalid is passed in its place.
        if (editor_workshop_send_as_new.isOn == false)
        {
            wp_manager.SendLevelToWorkshop(level_workshop_pid, level_workshop_title, level_workshop_description, level_workshop_name);
        }
        else
        {
            wp_manager.SendLevelToWorkshop(PublishedFileId_t.Invalid, level_workshop_title, level_workshop_description, level_workshop_name);
        }

        editor_send_to_workshop_window.SetActive(false);
        // Shade stays on until one of the result handlers hides it.
        SendToWorkshopSade(true);
    }

    public void SendToWorkshopSade(bool e)
    {
        send_to_workshop_shade.SetActive(e);
    }

    /// <summary>
    /// Handles a finished upload: removes the shade, shows the success window and calls
    /// SetLevelToWorkshop on steam_atchvments when such a component exists in the scene.
    /// </summary>
    public void SendToWorkshopOk()
    {
        aud.PlayOneShot(popup);
        SendToWorkshopSade(false);
        send_to_workshop_ok_window.SetActive(true);
        steam_atchvments a = FindObjectOfType<steam_atchvments>();
        if (a != null)
        {
            a.SetLevelToWorkshop();
        }
    }

    public void SendToWorkshopError()
    {
        aud.PlayOneShot(popup);
        SendToWorkshopSade(false);
        send_to_workshop_error_window.SetActive(true);
    }

    /// <summary>
    /// Stores the id returned for an upload and saves the level again, so the id is written into
    /// the .lev file and a later upload reuses it.
    /// </summary>
    public void SetPID(PublishedFileId_t pid, string file)
    {
        level_workshop_pid = pid;
        Save(user_folder, level_workshop_name);
    }

    /// <summary>
    /// Hides every Workshop window and result message, brings back the editor panels and returns to
    /// building mode.
    /// </summary>
    public void CanselSendToWorkshop()
    {
        aud.PlayOneShot(click);
        send_to_workshop_error_need_save.SetActive(false);
        send_to_workshop_error_window.SetActive(false);
        send_to_workshop_ok_window.SetActive(false);

        editor_send_to_workshop_window.SetActive(false);
        

        editor_controls_panel_window.SetActive(true);
        editor_main_window.SetActive(true);

        state = "building";
    }
    
    public void SetTitle(string t)
    {
        level_workshop_title = t;
        
    }

    public void SetDescription(string d)
    {
        level_workshop_description = d;
    }

    /// <summary>
    /// Static so story loading can clear a level without an editor instance. It destroys only
    /// objects whose obj_info is deletable, removes the switch edit buttons and, when a constructor
    /// exists, forgets its save name and Workshop data.
    /// </summary>
    public static void RemoveAll()
    {
        Transform switch_edit_buttons = GameObject.FindGameObjectWithTag("GUI").transform.Find("editor/main/switch_edit_buttons");
        GameObject root_obj = GameObject.FindGameObjectWithTag("root");
        obj_info[] childes = root_obj.GetComponentsInChildren<obj_info>();

        for (int i = 0; i < childes.Length; ++i)
        {
            // Objects marked non-deletable survive a clear.
            if (childes[i].deletable == true)
            {
                Destroy(childes[i].gameObject);
            }
        }

        // The GUI path may be missing in scenes without the editor, so the buttons are removed
        // only when it resolves.
        if (switch_edit_buttons != null) {

            edit_switch_button[] buttons = switch_edit_buttons.GetComponentsInChildren<edit_switch_button>();
            for (int i = 0; i < buttons.Length; ++i)
            {
                Destroy(buttons[i].gameObject);
            }
        }

        // Workshop fields belong to the cleared level, so they are reset as well.
        constructor c = FindObjectOfType<constructor>();
        if (c != null)
        {
            c.ClearWorkshopData();
        }
    }

    /// <summary>
    /// Forgets everything tying the editor to a saved or published level, so the next save asks for
    /// a name and the next upload starts without an id.
    /// </summary>
    public void ClearWorkshopData()
    {
        temp_save_file_name = string.Empty;
        level_workshop_title = null;
        level_workshop_pid = PublishedFileId_t.Invalid;
        level_workshop_name = null;
        level_workshop_description = null;
    }
    
    /// <summary>
    /// Passes the direction to undo_redo: -1 steps back and +1 steps forward, as used by the Ctrl+Z
    /// and Ctrl+X shortcuts in Update.
    /// </summary>
    public void UndoRedo(int dir)
    {
        aud.PlayOneShot(click);
        undo_redo_manager.UndoRendo(dir);
        
    }
    
    /// <summary>
    /// Shows undo only while the manager's step is above zero, and redo only while the step is
    /// below its list count, for example step 2 with 2 entries shows undo and hides redo.
    /// </summary>
    void CheckUndoButtons()
    {
        if(undo_redo_manager.undo_rendo_step > 0)
        {
            undo_button.SetActive(true);
        }
        else
        {
            undo_button.SetActive(false);
        }

        if(undo_redo_manager.undo_rendo_step < undo_redo_manager.list_count)
        {
            redo_button.SetActive(true);
        }
        else
        {
            redo_button.SetActive(false);
        }
    }

    /// <summary>
    /// Brings editor state in line after an undo or redo of type t.
    /// </summary>
    public void CheckStateAfterUndo(UndoRedoTupe t)
    {
        // Undoing or redoing a creation while in edit mode closes the edit window and its gizmo.
        if (t == UndoRedoTupe.create && state == "edit")
        {
            ApplyObjToEdit();
        }
        else if(t == UndoRedoTupe.move || t == UndoRedoTupe.rotate)
        {
            // The gizmo is drawn at the object and the next move drag starts from the gizmo
            // position, so it is moved back onto the restored object.
            if(temp_gizmo != null)
            {
                temp_gizmo.transform.position = obj_to_edit.transform.position;
                temp_gizmo.transform.rotation = obj_to_edit.transform.rotation;
            }
        }

    }

    /// <summary>
    /// Loads every GameObject under a Resources folder named objects; the array order is the
    /// palette order and the index each palette button stores.
    /// </summary>
    void LoadObjsList()
    {
        objs = Resources.LoadAll<GameObject>("objects");
    }

    //menu

    public void LoadMainMenu()
    {
        aud.PlayOneShot(click);
        LoadScene("main_menu");
    }

    /// <summary>
    /// Shows the loading window before the scene change starts.
    /// </summary>
    void LoadScene(string s)
    {
        loading_window.SetActive(true);
        StartCoroutine(Load(s));
    }

    /// <summary>
    /// Waits three seconds and then starts loading the scene asynchronously.
    /// </summary>
    IEnumerator Load(string s)
    {
        yield return new WaitForSeconds(3f);
        SceneManager.LoadSceneAsync(s);
    }

    public void CloseEditor()
    {
        LoadMainMenu();
    }
    
    void GameLose()
    { 
        ball_con.GoToChecPoint();
    }

    void GameWin()
    {
        level_complete_window.SetActive(true);
    }

    void SetNewCheckPintPos(Vector3 pos)
    {
        ball_con.SetNewCheckPointPos(pos);
    }

    public void TestGame()
    {
        aud.PlayOneShot(click);
        editor_window.SetActive(false);
        game_test_window.SetActive(true);

        state = "game_test";

        StartTestGame();
    }

    public void StopTest()
    {
        aud.PlayOneShot(click);
        editor_window.SetActive(true);
        game_test_window.SetActive(false);

        state = "building";

        StopTestGame();
    }

    /// <summary>
    /// Switches from editing to playing. Start positions are saved before the pause is lifted, so
    /// the values stored are the edited layout and not a state physics has already changed.
    /// </summary>
    void StartTestGame()
    {
        grid.gameObject.SetActive(false);
        GameObject a = FindObjectOfType<camera_folow>().gameObject;
        a.SendMessage("StartGame", true, SendMessageOptions.DontRequireReceiver);

        // Each object stores its current pose here, and SetObjectsToStart later returns to it.
        SaveObjectsStartPositions();
        SetSwitchesStart();


        SetPause(false);
        FindObjectOfType<death_trigger>().InitGame(root_obj.transform);
    }

    /// <summary>
    /// Leaves play mode: pauses first so objects are still when they are put back to their saved
    /// start positions, then shows the grid and stops the camera and death trigger.
    /// </summary>
    void StopTestGame()
    {
        level_complete_window.SetActive(false);
        grid.gameObject.SetActive(true);
        
        SetPause(true);

        SetObjectsToStart();
        GameObject f = GameObject.FindGameObjectWithTag("finish");
        f.SendMessage("TurnOff", SendMessageOptions.DontRequireReceiver);

        GameObject d = FindObjectOfType<camera_folow>().gameObject;
        d.SendMessage("StartGame", false, SendMessageOptions.DontRequireReceiver);
        FindObjectOfType<death_trigger>().StopGame();
    }

    /// <summary>
    /// Asks the player object, every object under root, the battery and the finish to remember
    /// their start state. SendMessage and BroadcastMessage with DontRequireReceiver skip objects
    /// without a matching method.
    /// </summary>
    public static void SaveObjectsStartPositions()
    {
        bot_control bc = FindObjectOfType<bot_control>();
        bc.SaveStartPos();

        GameObject root = GameObject.FindGameObjectWithTag("root");
        // BroadcastMessage reaches root and all of its descendants, so every placed level object
        // gets the call.
        root.BroadcastMessage("SaveStartPos", SendMessageOptions.DontRequireReceiver);

        GameObject bat = GameObject.FindGameObjectWithTag("battery");
        bat.SendMessage("SaveStartPos", SendMessageOptions.DontRequireReceiver);

        GameObject fin = GameObject.FindGameObjectWithTag("finish");
        fin.SendMessage("TurnOn", SendMessageOptions.DontRequireReceiver);
    }
    
    public static void SetSwitchesStart()
    {
        button[] buttons = FindObjectsOfType<button>();
        for (int i = 0; i < buttons.Length; ++i)
        {
            buttons[i].StartSwitch();
        }
    }

    /// <summary>
    /// Puts player, level objects and battery back to their saved start state, resets the finish
    /// and every checkpoint trigger in the scene.
    /// </summary>
    public static void SetObjectsToStart()
    {
        bot_control bc = FindObjectOfType<bot_control>();
        bc.GoToStartPos();

        GameObject root = GameObject.FindGameObjectWithTag("root");
        root.BroadcastMessage("GoToStartPos", SendMessageOptions.DontRequireReceiver);

        GameObject bat = GameObject.FindGameObjectWithTag("battery");
        bat.SendMessage("GoToStartPos", SendMessageOptions.DontRequireReceiver);

        level_end end = FindObjectOfType<level_end>();
        end.ResetFinish();

        check_point_trigger[] ctrigs = FindObjectsOfType<check_point_trigger>();
        for (int i = 0; i < ctrigs.Length; ++i)
        {
            ctrigs[i].ResetCheckpoint();
        }
    }

    /// <summary>
    /// Pauses or resumes the player, all level objects, the battery and the camera follower. The
    /// camera gets StartGame(true) on both pause and resume, followed by SetPause with the given
    /// flag.
    /// </summary>
    public static void SetPause(bool p)
    {
        GameObject pl = GameObject.FindGameObjectWithTag("Player");
        pl.SendMessage("Pause", p, SendMessageOptions.DontRequireReceiver);

        GameObject root = GameObject.FindGameObjectWithTag("root");
        root.BroadcastMessage("Pause", p, SendMessageOptions.DontRequireReceiver);

        GameObject bat = GameObject.FindGameObjectWithTag("battery");
        bat.SendMessage("Pause", p, SendMessageOptions.DontRequireReceiver);

        camera_folow cam_f = FindObjectOfType<camera_folow>();
        cam_f.StartGame(true);
        cam_f.SetPause(p);
    }

    //reset camera

    public void ResetCamera()
    {
        aud.PlayOneShot(click);
        camera_controls.ResetCamera();
    }

    //menu
    //создание кнопок
    //выбор объекта
    //работа с категориями
    //цвет кнопок

    IEnumerator FullButtons()
    {
        // Each visible prefab gets one button parented to the buttons child of the scroll chosen
        // by its category; hidden prefabs get none.
        yield return new WaitForEndOfFrame();
        for (int i = 0; i < objs.Length; ++i)
        {
            //if current object is not hide
            if (objs[i].GetComponent<obj_info>().hide == false)
            {
                GameObject bb = Instantiate(obj_button);
                obj_info info = objs[i].GetComponent<obj_info>();
                // info.category indexes button_scrolls, so it must be 0..3.
                bb.transform.SetParent(button_scrolls[info.category].transform.Find("buttons"));
                bb.transform.localScale = Vector3.one;
                bb.transform.Find("ico").GetComponent<Image>().sprite = info.ico;
                
                // Display name comes from the localizator, indexed by the prefab's name_index.
                bb.transform.Find("name").GetComponent<Text>().text = loc.objs_lang[info.name_index];
                bb.GetComponent<obj_button>().obj_index = i;
                all_buttons.Add(bb.GetComponent<Image>());
                // Only the prefab at index 0 is preselected, and only when it is not hidden;
                // otherwise no build object is chosen until the user clicks a button.
                if (i == 0)
                {
                    ChoseObject(bb);
                }
            }
            
        }

        // Building input starts only now, after every palette button exists.
        state = "building";
    }

    /// <summary>
    /// Destroys all palette buttons and empties the list that ChoseObject recolors.
    /// </summary>
    void ClearButtons()
    {
        for (int i = 0; i < all_buttons.Count; ++i)
        {
            Destroy(all_buttons[i].gameObject);
        }

        all_buttons.Clear();
    }

    /// <summary>
    /// Marks the given palette button as selected and makes its prefab the one created by building
    /// clicks.
    /// </summary>
    void ChoseObject(GameObject button)
    {
        aud.PlayOneShot(click);
        for (int i = 0; i < all_buttons.Count; ++i)
        {
            all_buttons[i].color = button_normal_color;
            if (all_buttons[i].gameObject == button)
                all_buttons[i].color = button_select_color;
        }

        // The button's obj_index is the prefab's position in objs at the time the button was
        // built.
        temp_build_obj = objs[button.GetComponent<obj_button>().obj_index];
    }

    /// <summary>
    /// Remembers the requested category and plays the open animation; the visible scroll changes
    /// only when SwichCategory runs.
    /// </summary>
    void OpenCategory(int index)
    {
        aud.PlayOneShot(click);
        temp_category_index = index;
        category_animator.SetTrigger("open");
    }

    /// <summary>
    /// Shows only the scroll at temp_category_index and hides the rest; the close button is hidden
    /// while the category list, index 0, is shown.
    /// </summary>
    void SwichCategory()
    {
        for (int i = 0; i < button_scrolls.Length; ++i)
        {
            if (temp_category_index == 0)
            {
                close_category_button.SetActive(false);
            }
            else
            {
                close_category_button.SetActive(true);
            }

            if (i == temp_category_index)
            {
                button_scrolls[i].SetActive(true);
            }
            else
            {
                button_scrolls[i].SetActive(false);
            }
        }
    }

    //controls panel

    public void OpenControlsPanel()
    {
        // Toggles the controls panel animator between its open and closed states.
        aud.PlayOneShot(click);
        if(editor_controls_panel_anim.GetBool("open") == true)
        {
            editor_controls_panel_anim.SetBool("open", false);
        }
        else
        {
            editor_controls_panel_anim.SetBool("open", true);
        }
    }

    //grid

    public void EnableGridSnapping(bool e)
    {
        aud.PlayOneShot(toggle_sound);
        snaping = e;
    }

    public void ShowGrid(bool e)
    {
        aud.PlayOneShot(toggle_sound);
        grid.enabled = e;
    }

    //def light

    public void EnableDefLight(bool e)
    {
        aud.PlayOneShot(toggle_sound);
        dir_light.gameObject.SetActive(e);
    }

    //edit after create

    public void EditAfterCreate(bool e)
    {
        aud.PlayOneShot(toggle_sound);
        edit_after_create = e;
    }

    /// <summary>
    /// Dispatches input by state; several blocks can run in one frame because a handler may change
    /// state before a later check.
    /// </summary>
    void Update()
    {
        if (state == "game_test")
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                StopTest();
            }
        }

        // Undo and redo shortcuts only work while building, editing or removing, and are ignored
        // during a drag, which runs in move state.
        if (state == "edit" || state == "building" || state == "remove")
        {
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.Z))
            {
                UndoRedo(-1);
            }

            // Redo is bound to Ctrl+X, not Ctrl+Y.
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.X))
            {
                UndoRedo(+1);
            }
        }

        // In edit mode the hovered handle is refreshed every frame, and a left click on it starts
        // the matching drag and switches state to move.
        if (state == "edit")
        {
            CheckGizmo(Input.mousePosition);

            
            if(temp_gizmo_trigger != null)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    aud.PlayOneShot(anhor_click);
                    if (temp_gizmo_trigger.gt == GizmoType.arrow)
                    {
                        InitMoveGizmo(Input.mousePosition);
                    }

                    if (temp_gizmo_trigger.gt == GizmoType.rotate)
                    {
                        InitRotateGizmo(Input.mousePosition);
                    }

                    if (temp_gizmo_trigger.gt == GizmoType.scale)
                    {
                        InitScaleGizmo(Input.mousePosition);
                    }
                }
            }
        }

        //если мы находимся в режиме строительства
        //и мы нажали на ЛКМ не на UI елемент

        if (state == "building")
        {
            // Clicks over UI elements are skipped so pressing editor buttons does not also place
            // an object.
            if(!EventSystem.current.IsPointerOverGameObject() && Input.GetMouseButtonDown(0))
            {
                CreateObject(Input.mousePosition, null);
            }
        }

        if(state == "camera_focus")
        {
            if (!EventSystem.current.IsPointerOverGameObject() && Input.GetMouseButtonDown(0))
            {
                FocusCameraToObject(Input.mousePosition);
            }
        }

        if(state == "remove")
        {
            if (!EventSystem.current.IsPointerOverGameObject() && Input.GetMouseButtonDown(0))
            {
                RemoveObject(Input.mousePosition);
            }
        }

        if(state == "select_for_edit")
        {
            if (!EventSystem.current.IsPointerOverGameObject() && Input.GetMouseButtonDown(0))
            {
                PickObjToEdit(Input.mousePosition);
            }
        }

        if (state == "edit_button")
        {
            if (!EventSystem.current.IsPointerOverGameObject() && Input.GetMouseButtonDown(0))
            {
                AddOrRemoveObjToSwitch(Input.mousePosition);
            }
        }

        // During a drag the handle type chosen at mouse down picks the update method every frame.
        if(state == "move")
        {
            if(temp_gizmo_trigger.gt == GizmoType.arrow)
            {
                MoveGizmo(Input.mousePosition);
            }

            if (temp_gizmo_trigger.gt == GizmoType.rotate)
            {
                RotateGizmo(Input.mousePosition);
            }

            if (temp_gizmo_trigger.gt == GizmoType.scale)
            {
                ScaleGizmo(Input.mousePosition);
            }

            // Releasing the button ends the drag, returns to edit mode and completes the undo
            // record with the gizmo's final pose and the object's current scale.
            if (Input.GetMouseButtonUp(0))
            {
                aud.PlayOneShot(anhor_click_off);
                state = "edit";
                temp_gizmo_trigger.Select(false);
                temp_gizmo_trigger = null;
                // temp_undo was created by the Init gizmo method at mouse down; this fills in the
                // end values before registering.
                temp_undo.pos = temp_gizmo.transform.position;
                temp_undo.rot = temp_gizmo.transform.rotation;
                temp_undo.scale = obj_to_edit.transform.localScale;
                undo_redo_manager.RegisterUndoRendo(temp_undo);
                temp_undo = null;
            }

            // Move and rotate drags change the gizmo, and these copies apply that pose to the
            // edited object, including on the release frame.
            obj_to_edit.transform.position = temp_gizmo.transform.position;
            obj_to_edit.transform.rotation = temp_gizmo.transform.rotation;
        }
    }
    
    /// <summary>
    /// Instantiates an object under root_obj and returns it. Without trs it uses the selected
    /// prefab at the raycast hit, or at a point 10 units in front of the camera center when nothing
    /// is hit; with trs it uses its object, position and rotation instead and ignores screen_pos.
    /// </summary>
    GameObject CreateObject(Vector3 screen_pos, ObjTransform trs)
    {
        aud.PlayOneShot(create_sound);
        RaycastHit hit;
        Ray ray = main_cam.ScreenPointToRay(screen_pos);
        // Raycast result is only read through hit.collider, which stays null when the ray hits
        // nothing within 1000 units.
        Physics.Raycast(ray, out hit, 1000f);

        GameObject point_obj = temp_build_obj;
        Vector3 point_pos = main_cam.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, 10));

        if (hit.collider != null)
        {
            point_pos = hit.point;
        }

        Quaternion rot = Quaternion.identity;

        if (trs != null)
        {
            point_obj = trs.obj;
            point_pos = trs.pos;
            rot = trs.rot;
        }

        obj_info info = point_obj.GetComponent<obj_info>();
        // Prefabs that fix their depth get z replaced by their own z_pos, so for example a hit at
        // z 3.7 becomes z_pos.
        if (info.use_pos == true)
        {
            point_pos.z = info.z_pos;
        }

        
        // Snapping changes only x and y; z keeps the value chosen above.
        GameObject c = Instantiate(point_obj, GetSnapPos(point_pos), rot);
        // The instance takes the source name so save and load can match it against prefab names in
        // objs.
        c.name = point_obj.name;
        c.transform.SetParent(root_obj.transform);



        // Every created object ends up with an obj_id, added when missing, and SetID is called
        // with an empty string on it; its id then goes into the undo record and switch links.
        obj_id obj_i = c.GetComponent<obj_id>();
        if (obj_i == null)
        {
            obj_id new_id = c.AddComponent<obj_id>();
            new_id.SetID(string.Empty);
        }
        else
        {
            obj_i.SetID(string.Empty);
        }

        // The new object opens in edit mode when edit_after_create is on.
        if (edit_after_create == true)
        {
            GetObjToEdit(c, c.GetComponent<obj_info>());
        }

        //если создаваемый объект имеет компонент button
        //создать для него кнопку
        button bb = c.GetComponent<button>();
        // Switches and conveyors also get an on-screen edit button under switch_edit_buttons.
        if(bb != null)
        {
            CreateButtonForSwitch(bb);
        }

        conveyor con = c.GetComponent<conveyor>();
        if( con != null)
        {
            CreateButtonForConveyor(con);
        }

        //undo
        temp_undo = new UndoRendo();
        // The undo record stores object, id, name and full transform so undo_redo can remove or
        // recreate it.
        temp_undo.action = UndoRedoTupe.create;
        temp_undo.obj_id = c.GetComponent<obj_id>().id;
        temp_undo.obj = c;
        temp_undo.obj_name = c.name;
        temp_undo.pos = c.transform.position;
        temp_undo.rot = c.transform.rotation;
        temp_undo.scale = c.transform.localScale;
        undo_redo_manager.RegisterUndoRendo(temp_undo);
        temp_undo = null;

        return c;
    }

    /// <summary>
    /// Adds an editor button bound to switch b, parented to the switch buttons panel whose
    /// RectTransform is passed to its Init.
    /// </summary>
    public void CreateButtonForSwitch(button b)
    {
        GameObject new_button = Instantiate(switch_edit_button);
        new_button.transform.SetParent(switch_edit_buttons.transform);
        new_button.transform.localScale = Vector3.one;
        new_button.GetComponent<edit_switch_button>().target = b;
        new_button.GetComponent<edit_switch_button>().Init(switch_edit_buttons.GetComponent<RectTransform>());
    }

    /// <summary>
    /// Adds the direction button for conveyor c to the same panel as the switch buttons.
    /// </summary>
    void CreateButtonForConveyor(conveyor c)
    {
        GameObject new_conveyor_button = Instantiate(conveyor_edit_button);
        new_conveyor_button.transform.SetParent(switch_edit_buttons.transform);
        new_conveyor_button.transform.localScale = Vector3.one;
        new_conveyor_button.GetComponent<change_conveyor_dir>().target = c;
        new_conveyor_button.GetComponent<change_conveyor_dir>().Init(switch_edit_buttons.GetComponent<RectTransform>());
    }

    void ChangeConveyorDirection(conveyor c)
    {
        c.ChangeDirection();
    }

    //duplicate objects

    public void DuplicateObject()
    {
        aud.PlayOneShot(click);

        //если объект который мы редактируем можно дуплицировать
        if (obj_to_edit.GetComponent<obj_info>().can_duplicate)
        {
            // The edited object itself is the template, so the copy keeps its current components
            // and values, not the prefab's.
            ObjTransform trs = new ObjTransform();
            trs.obj = obj_to_edit;
            trs.pos = obj_to_edit.transform.position;
            // Offset by one unit on x and on z when the move duplicate toggle is on, for example
            // (2, 0, 5) becomes (3, 0, 6).
            if(move_duplacate) trs.pos.x++;
            if (move_duplacate) trs.pos.z++;
            trs.rot = obj_to_edit.transform.rotation;

            // Screen position is ignored because trs is supplied.
            GameObject o = CreateObject(Vector3.zero, trs);
            // Edit mode moves to the copy, whether or not edit_after_create is on.
            GetObjToEdit(o, o.GetComponent<obj_info>());
        }
    }

    public void MoveDuplicateToOne(bool m)
    {
        aud.PlayOneShot(toggle_sound);

        move_duplacate = m;
    }

    //camera focus
    public void GoToFocusCamera()
    {
        aud.PlayOneShot(click);
        editor_main_window.SetActive(false);
        camera_focus_window.SetActive(true);
        state = "camera_focus";
    }

    /// <summary>
    /// Points the camera at the object under the cursor; hits on the default layer that have no
    /// obj_info in their parents are ignored.
    /// </summary>
    void FocusCameraToObject(Vector3 screen_pos)
    {
        RaycastHit hit;
        Ray ray = main_cam.ScreenPointToRay(screen_pos);
        // Only colliders on def_layer count, and the obj_info may sit on any parent of the
        // collider.
        if (Physics.Raycast(ray, out hit, 1000f, def_layer))
        {
            
            obj_info temp_def = hit.collider.GetComponentInParent<obj_info>();
            //if we are pointing on deffault object
            if (temp_def != null)
            {
                camera_controls.SetNewTargetPoint(temp_def.gameObject.transform.position);
            }
        }
    }

    //Camera focus
    public void CloseCameraFocus()
    {
        aud.PlayOneShot(click);
        editor_main_window.SetActive(true);
        camera_focus_window.SetActive(false);
        state = "building";
    }

    //remove objects
    //открыть окно ремуви
    //select obj to remove
    //remove obj
    //cansel
    //remove lvl (show qestion)
    //yes remove lvl
    //cansel remove lvl

    public void GoToRemoveObjects()
    {
        aud.PlayOneShot(click);
        editor_main_window.SetActive(false);
        editor_remove_objects_window.SetActive(true);
        state = "remove";
    }

    
    public void CanselRemoveObjects()
    {
        aud.PlayOneShot(click);
        editor_main_window.SetActive(true);
        editor_remove_objects_window.SetActive(false);
        state = "building";
    }

    /// <summary>
    /// Deletes the clicked object when its obj_info is marked deletable; other hits do nothing.
    /// </summary>
    void RemoveObject(Vector3 screen_pos)
    {
        RaycastHit hit;
        Ray ray = main_cam.ScreenPointToRay(screen_pos);
        if (Physics.Raycast(ray, out hit, 1000f, def_layer))
        {
            obj_info temp_def = hit.collider.GetComponentInParent<obj_info>();
            //if we are pointing on deffault object
            if (temp_def != null)
            {
                if (temp_def.deletable == true)
                    DeleteObject(temp_def.gameObject);
            }
        }
    }

    /// <summary>
    /// Records a delete undo step and destroys o. The record is filled before Destroy because it
    /// reads o's id, name and transform.
    /// </summary>
    void DeleteObject(GameObject o)
    {
        temp_undo = new UndoRendo();
        temp_undo.action = UndoRedoTupe.delete;
        temp_undo.obj_id = o.GetComponent<obj_id>().id;
        temp_undo.obj = o;
        temp_undo.obj_name = o.name;
        temp_undo.pos = o.transform.position;
        temp_undo.rot = o.transform.rotation;
        temp_undo.scale = o.transform.localScale;
        undo_redo_manager.RegisterUndoRendo(temp_undo);
        Destroy(o);
        temp_undo = null;
        // With no objects left under root, the level no longer has a save name or Workshop data.
        if (root_obj.transform.childCount == 0)
        {
            temp_save_file_name = string.Empty;
            ClearWorkshopData();
        }
    }

    /// <summary>
    /// Replaces the remove window with a confirmation for clearing the whole level.
    /// </summary>
    public void RemoveCurLevel()
    {
        aud.PlayOneShot(popup);
        editor_remove_objects_window.SetActive(false);
        editor_remove_all_question_window.SetActive(true);
        state = "remove_all";
    }

    /// <summary>
    /// Clears the level through RemoveAll and then returns to building mode with the remove windows
    /// closed.
    /// </summary>
    public void YesRemoveAllLevel()
    {
        aud.PlayOneShot(click);
        RemoveAll();
        CanselRemoveAllLevel();

    }

    public void CanselRemoveAllLevel()
    {
        aud.PlayOneShot(click);
        editor_main_window.SetActive(true);
        editor_remove_all_question_window.SetActive(false);
        editor_remove_objects_window.SetActive(false);
        state = "building";
    }

    //switch

    public void EditSwitch(button butt)
    {
        // Opens the switch link editor for butt: hides other panels, paints every switchable
        // object yellow and lists the existing links.
        aud.PlayOneShot(click);

        editor_controls_panel_window.SetActive(false);

        editor_main_window.SetActive(false);
        editor_buttons_controls_window.SetActive(true);

        state = "edit_button";

        switch_for_edit = butt;

        // Painting has to come first, because AddSwitchButton then repaints linked objects blue on
        // top of the yellow.
        PaintAllSwitchableObjs();
        FullSwitchScroll(butt);
    }

    public void DefaultIsOnSwitch(bool b)
    {
        if (switch_for_edit != null)
        {
            switch_for_edit.is_on_on_start = b;
        }
    }

    /// <summary>
    /// Closes the switch editor: removes link lines, restores switchable colors, destroys the link
    /// list buttons and returns to building.
    /// </summary>
    public void ApplyEditSwitch()
    {
        aud.PlayOneShot(click);

        // Lines are destroyed before colors are restored; the two do not depend on each other, but
        // both must happen before the switch reference is dropped.
        ClearSwitchLines();

        PaintAllSwitchableObjsBack();

        ClearSwitchButtons();

        switch_for_edit = null;

        editor_controls_panel_window.SetActive(true);

        editor_main_window.SetActive(true);
        editor_buttons_controls_window.SetActive(false);

        state = "building";
    }

    void ClearSwitchButtons()
    {
        switch_obj_info[] buttons = switch_objs_infos_scroll.GetComponentsInChildren<switch_obj_info>();
        for (int i = 0; i < buttons.Length; ++i)
        {
            Destroy(buttons[i].gameObject);
        }
    }
    

    /// <summary>
    /// Paints every object tagged switchable yellow and records its original material colors in the
    /// two color lists.
    /// </summary>
    void PaintAllSwitchableObjs()
    {
        GameObject[] objs = GameObject.FindGameObjectsWithTag("switchable");

        for (int i = 0; i < objs.Length; ++i)
        {
            //paint ordinary

            MeshRenderer[] meshes = objs[i].GetComponentsInChildren<MeshRenderer>();
            for (int j = 0; j < meshes.Length; ++j)
            {
                // Accessing material gives each renderer its own material instance, so only this
                // renderer changes color.
                switchable_objs_colors.Add(meshes[j].material.color);
                meshes[j].material.color = Color.yellow;
            }

            //paint skined

            SkinnedMeshRenderer[] skins = objs[i].GetComponentsInChildren<SkinnedMeshRenderer>();
            for (int j = 0; j < skins.Length; ++j)
            {
                switchable_objs_skined_colors.Add(skins[j].material.color);
                skins[j].material.color = Color.yellow;
            }
        }
    }

    /// <summary>
    /// Toggles the clicked object's link to the switch under edit: a linked object is removed, an
    /// unlinked switchable one is added with is_on false.
    /// </summary>
    void AddOrRemoveObjToSwitch(Vector3 screen_pos)
    {
        RaycastHit hit;
        Ray ray = main_cam.ScreenPointToRay(screen_pos);
        if (Physics.Raycast(ray, out hit, 1000f, def_layer))
        {
            obj_info temp_def = hit.collider.GetComponentInParent<obj_info>();
            // Clicks on objects without obj_info are ignored.
            if (temp_def == null)
            {
                return;
            }
            GameObject o = temp_def.gameObject;


            // Only objects tagged switchable can be linked; other clicked objects are ignored.
            if (o.tag == "switchable")
            {
                // RemoveObjSwitch returns true when it removed an existing link, so the same click
                // does not add it again.
                if (RemoveObjSwitch(o) == true)
                {
                    return;
                }
                else
                {
                    aud.PlayOneShot(add_obj_to_swith_sound);
                    SwitchObject t = new SwitchObject();
                    t.obj = o;
                    t.is_on = false;
                    // The link stores the obj_id id so it can be resolved again after the level is
                    // saved and loaded.
                    t.id = o.GetComponent<obj_id>().id;

                    switch_for_edit.objs.Add(t);
                    AddSwitchButton(t);
                }
            }
        }
    }

    /// <summary>
    /// Adds a list entry for link t with the object's localized name and default toggle, draws a
    /// line from the switch to it and paints it blue.
    /// </summary>
    void AddSwitchButton(SwitchObject t)
    {
        GameObject b = Instantiate(switch_obj_button);
        b.transform.SetParent(switch_objs_infos_scroll.transform);
        b.transform.localScale = Vector3.one;
        b.GetComponent<switch_obj_info>().target = t.obj;
        b.transform.Find("name").GetComponent<Text>().text = loc.objs_lang[t.obj.GetComponent<obj_info>().name_index];
        b.transform.Find("default").GetComponent<Toggle>().isOn = t.is_on;

        //paint
        PaintLineForSwitchObj(switch_for_edit.gameObject, t.obj);
        // Blue marks linked objects, against the yellow of unlinked switchable ones.
        PaintSwitchObjToBlue(t.obj);
    }

    /// <summary>
    /// Destroys every list entry whose target is o.
    /// </summary>
    void RemoveSwitchButton(GameObject o)
    {
        switch_obj_info[] sois = switch_objs_infos_scroll.GetComponentsInChildren<switch_obj_info>();
        for (int i = 0; i < sois.Length; ++i)
        {
            if (sois[i].target == o)
            {
                Destroy(sois[i].gameObject);
            }
        }
    }

    /// <summary>
    /// Paints o yellow again, for an object that stays switchable but is no longer linked.
    /// </summary>
    void PaintSwitchableObjToYelow(GameObject o)
    {
        MeshRenderer[] meshes = o.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < meshes.Length; ++i)
        {
            meshes[i].material.color = Color.yellow;
        }

        SkinnedMeshRenderer[] skins = o.GetComponentsInChildren<SkinnedMeshRenderer>();
        for (int i = 0; i < skins.Length; ++i)
        {
            skins[i].material.color = Color.yellow;
        }
    }

    //Filling Absed Switch objs

    void FullSwitchScroll(button b)
    {
        // Lists every link of switch b. Links that only know an id are resolved through
        // FindObjById, and links whose object cannot be found are dropped.
        for (int i = 0; i < b.objs.Count; ++i)
        {
            if(b.objs[i].obj != null)
            {
                AddSwitchButton(b.objs[i]);
            }
            else
            {
                // Links loaded from a file may carry only the id until an object reference is
                // filled in.
                GameObject temp_o = FindObjById(b.objs[i].id);
                if(temp_o != null)
                {
                    b.objs[i].obj = temp_o;
                    AddSwitchButton(b.objs[i]);
                }
                else
                {
                    // After removal the next entry shifts into slot i, so i is decremented to
                    // visit it; for entries [A, missing, C], i goes 1, 0, then 1 again to process
                    // C.
                    b.objs.Remove(b.objs[i]);
                    i--;
                }
            }
        }
    }

    /// <summary>
    /// Returns the first object under root whose obj_id matches id and that is tagged switchable,
    /// or null; a matching id on a non-switchable object is skipped.
    /// </summary>
    GameObject FindObjById(string id)
    {
        obj_id[] ids = root_obj.GetComponentsInChildren<obj_id>();
        for(int i = 0; i < ids.Length; ++i)
        {
            if(ids[i].id == id)
            {
                if(ids[i].gameObject.tag == "switchable")
                    return ids[i].gameObject;
            }
        }

        return null;
    }

    void PaintSwitchObjToBlue(GameObject o)
    {
        MeshRenderer[] meshes = o.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < meshes.Length; ++i)
        {
            meshes[i].material.color = Color.blue;
        }

        SkinnedMeshRenderer[] skins = o.GetComponentsInChildren<SkinnedMeshRenderer>();
        for (int i = 0; i < skins.Length; ++i)
        {
            skins[i].material.color = Color.blue;
        }
    }

    /// <summary>
    /// Draws a line from 0.5 units above the switch to the target's position and keeps it with the
    /// target for later removal.
    /// </summary>
    void PaintLineForSwitchObj(GameObject root, GameObject target)
    {
        SwitchLine l = new SwitchLine();
        l.target = target;

        GameObject line = Instantiate(switch_line_obj);
        LineRenderer r = line.GetComponent<LineRenderer>();
        r.SetPosition(0, root.transform.position + new Vector3(0, 0.5f,0));
        r.SetPosition(1, target.transform.position);
        l.line = r;
        switch_lines.Add(l);
    }

    /// <summary>
    /// Destroys the line drawn to o and removes its entry from switch_lines.
    /// </summary>
    void RemoveLineWithSwichObj(GameObject o)
    {
        for (int i = 0; i < switch_lines.Count; ++i)
        {
            if(switch_lines[i].target == o)
            {
                Destroy(switch_lines[i].line.gameObject);
                switch_lines.Remove(switch_lines[i]);
            }
        }
    }

    /// <summary>
    /// Destroys all link lines and empties the list.
    /// </summary>
    void ClearSwitchLines()
    {
        for(int i = 0; i < switch_lines.Count; ++i)
        {
            Destroy(switch_lines[i].line.gameObject);
        }

        switch_lines.Clear();
    }

    /// <summary>
    /// Restores the colors saved by PaintAllSwitchableObjs. It relies on FindGameObjectsWithTag
    /// returning the same objects in the same order with the same renderers as when they were
    /// painted, since colors are matched only by position.
    /// </summary>
    void PaintAllSwitchableObjsBack()
    {
        GameObject[] objs = GameObject.FindGameObjectsWithTag("switchable");
        // Separate counters walk the two color lists, so visiting skinned renderers before mesh
        // renderers here does not mix them up.
        int itt = 0;
        int skin_itt = 0;

        for (int i = 0; i < objs.Length; ++i)
        {
            //paint skined

            SkinnedMeshRenderer[] skins = objs[i].GetComponentsInChildren<SkinnedMeshRenderer>();
            for (int j = 0; j < skins.Length; ++j)
            {
                skins[j].material.color = switchable_objs_skined_colors[skin_itt];
                skin_itt++;
            }

            //paint ordinary

            MeshRenderer[] meshes = objs[i].GetComponentsInChildren<MeshRenderer>();
            for (int j = 0; j < meshes.Length; ++j)
            {
                meshes[j].material.color = switchable_objs_colors[itt];
                itt++;
            }
        }

        switchable_objs_colors.Clear();
        switchable_objs_skined_colors.Clear();
    }

    /// <summary>
    /// Sets the triggered flag of the switch under edit from the toggle; it is saved as is_trigger.
    /// </summary>
    public void SwitchIsSwitchOrTrigger(bool e)
    {
        aud.PlayOneShot(toggle_sound);
        switch_for_edit.triggered = e;
    }

    
    void ShowButtonObj(GameObject t)
    {
        camera_controls.SetNewTargetPoint(t.transform.position);
    }

    /// <summary>
    /// Marks the link to t as on at start for the switch under edit.
    /// </summary>
    void SwitchButtonObjOn(GameObject t)
    {
        aud.PlayOneShot(toggle_sound);
        for (int i = 0; i < switch_for_edit.objs.Count; ++i)
        {
            if(t == switch_for_edit.objs[i].obj)
            {
                switch_for_edit.objs[i].is_on = true;
            }
        }
    }

    /// <summary>
    /// Marks the link to t as off at start for the switch under edit.
    /// </summary>
    void SwitchButtonObjOff(GameObject t)
    {
        aud.PlayOneShot(toggle_sound);
        for(int i = 0; i < switch_for_edit.objs.Count; ++i)
        {
            if (t == switch_for_edit.objs[i].obj)
            {
                switch_for_edit.objs[i].is_on = false;
            }
        }
    }

    /// <summary>
    /// Removes the link to t, if any: list entry, color back to yellow and line. Returns true when
    /// a link was removed and false when t was not linked.
    /// </summary>
    bool RemoveObjSwitch(GameObject t)
    {
        for (int i = 0; i < switch_for_edit.objs.Count; ++i)
        {
            if (t == switch_for_edit.objs[i].obj)
            {
                aud.PlayOneShot(remove_obj_from_switch);
                RemoveSwitchButton(switch_for_edit.objs[i].obj);
                PaintSwitchableObjToYelow(switch_for_edit.objs[i].obj);
                RemoveLineWithSwichObj(switch_for_edit.objs[i].obj);
                switch_for_edit.objs.Remove(switch_for_edit.objs[i]);
                return true;
            }
        }

        return false;
    }

    //EDIT
    //get Obj to edit
    //move
    //rotate
    //scale
    //physics
    //delete
    //cansel

    public void GoToPickForEdit()
    {
        // Enters pick mode, where the next click on the level chooses the object to edit.
        aud.PlayOneShot(click);
        editor_main_window.SetActive(false);
        editor_get_obj_for_edit_window.SetActive(true);
        state = "select_for_edit";
    }

    public void CanselPickToEdit()
    {
        aud.PlayOneShot(click);
        editor_main_window.SetActive(true);
        editor_get_obj_for_edit_window.SetActive(false);
        state = "building";
    }

    /// <summary>
    /// Opens the clicked object in edit mode when one of its parents carries obj_info; the collider
    /// name is also printed to the log.
    /// </summary>
    void PickObjToEdit(Vector3 screen_pos)
    {
        RaycastHit hit;
        Ray ray = main_cam.ScreenPointToRay(screen_pos);
        if (Physics.Raycast(ray, out hit, 1000f, def_layer))
        {
            obj_info temp_def = hit.collider.GetComponentInParent<obj_info>();
            print(hit.collider.name);
            //if we are pointing on deffault object
            if (temp_def != null)
            {
                GetObjToEdit(temp_def.gameObject, temp_def);
            }
        }
    }

    /// <summary>
    /// Puts o under a new gizmo and opens the edit window. Scale and rotate handles are enabled
    /// only for objects marked scalable or rotatable; otherwise they stay as the gizmo prefab has
    /// them.
    /// </summary>
    void GetObjToEdit(GameObject o, obj_info info)
    {
        aud.PlayOneShot(anhor_click);
        editor_get_obj_for_edit_window.SetActive(false);
        editor_main_window.SetActive(false);
        editor_cubes_controls_window.SetActive(true);
        
        // Only one gizmo exists at a time; the previous one is destroyed before a new one is
        // placed.
        if (temp_gizmo != null)
        {
            Destroy(temp_gizmo);
        }

        temp_gizmo = Instantiate(gizmo_move, o.transform.position, o.transform.rotation);

        if(info.scalable == true)
        {
            temp_gizmo.transform.Find("scale_x").gameObject.SetActive(true);
            temp_gizmo.transform.Find("scale_y").gameObject.SetActive(true);
        }

        if (info.rotatable == true)
        {
            temp_gizmo.transform.Find("rotate_z").gameObject.SetActive(true);
        }
        


        // Set after the gizmo is created so both now refer to the same object.
        obj_to_edit = o;

        //если обьект имееет компонент phy_obj значит мы можем менять его physics для игры
        phy_obj p = o.GetComponent<phy_obj>();
        // The physics toggle shows only for objects with a phy_obj whose physics can be changed,
        // and starts at its current use_physics value.
        if (p != null)
        {
            if (p.can_change_physics == true)
            {
                editor_cubes_control_use_phy_toggle.gameObject.SetActive(true);
                editor_cubes_control_use_phy_toggle.isOn = p.use_physics;
            }
            else
            {
                editor_cubes_control_use_phy_toggle.gameObject.SetActive(false);
            }
        }
        else
        {
            editor_cubes_control_use_phy_toggle.gameObject.SetActive(false);
        }

        state = "edit";
    }

    /// <summary>
    /// Leaves edit mode: restores the main window, destroys the gizmo and clears obj_to_edit.
    /// </summary>
    public void ApplyObjToEdit()
    {
        aud.PlayOneShot(click);
        editor_main_window.SetActive(true);
        editor_cubes_controls_window.SetActive(false);
        state = "building";
        Destroy(temp_gizmo);
        obj_to_edit = null;
    }

    /// <summary>
    /// Applies the physics toggle to the edited object's phy_obj, if it has one.
    /// </summary>
    public void UsePhysicsChange(bool b)
    {
        phy_obj p = obj_to_edit.GetComponent<phy_obj>();
        if (p != null)
        {
            p.use_physics = b;
        }
    }

    /// <summary>
    /// Moves the edited object to the world origin with a move undo step. The gizmo is moved first
    /// and the object copies it, so the two stay together.
    /// </summary>
    public void ResetPosition()
    {
        aud.PlayOneShot(click);
        temp_undo = new UndoRendo();
        temp_undo.action = UndoRedoTupe.move;
        temp_undo.obj = obj_to_edit;
        temp_undo.obj_id = obj_to_edit.GetComponent<obj_id>().id;
        temp_undo.old_pos = obj_to_edit.transform.position;
        temp_gizmo.transform.position = Vector3.zero;
        obj_to_edit.transform.position = temp_gizmo.transform.position;
        temp_undo.pos = obj_to_edit.transform.position;
        undo_redo_manager.RegisterUndoRendo(temp_undo);
        temp_undo = null;
        
    }

    /// <summary>
    /// Resets rotation to identity the same way, with a rotate undo step holding the old and new
    /// rotation.
    /// </summary>
    public void ResetRotatin()
    {
        aud.PlayOneShot(click);
        temp_undo = new UndoRendo();
        temp_undo.action = UndoRedoTupe.rotate;
        temp_undo.obj = obj_to_edit;
        temp_undo.obj_id = obj_to_edit.GetComponent<obj_id>().id;
        temp_undo.old_rot = obj_to_edit.transform.rotation;
        temp_gizmo.transform.rotation = Quaternion.identity;
        obj_to_edit.transform.rotation = temp_gizmo.transform.rotation;
        temp_undo.rot = obj_to_edit.transform.rotation;
        undo_redo_manager.RegisterUndoRendo(temp_undo);
        temp_undo = null;
    }

    /// <summary>
    /// Resets scale to one; the gizmo is not scaled, so only the object changes.
    /// </summary>
    public void ResetScale()
    {
        aud.PlayOneShot(click);
        temp_undo = new UndoRendo();
        temp_undo.action = UndoRedoTupe.scale;
        temp_undo.obj = obj_to_edit;
        temp_undo.obj_id = obj_to_edit.GetComponent<obj_id>().id;
        temp_undo.old_scale = obj_to_edit.transform.localScale;
        obj_to_edit.transform.localScale = Vector3.one;
        temp_undo.scale = obj_to_edit.transform.localScale;
        undo_redo_manager.RegisterUndoRendo(temp_undo);
        temp_undo = null;
    }

    /// <summary>
    /// Turns the gizmo 90 degrees about its local forward axis and copies that rotation to the
    /// object, with a rotate undo step.
    /// </summary>
    public void RotateObjectToNinety()
    {
        aud.PlayOneShot(click);
        temp_undo = new UndoRendo();
        temp_undo.action = UndoRedoTupe.rotate;
        temp_undo.obj = obj_to_edit;
        temp_undo.obj_id = obj_to_edit.GetComponent<obj_id>().id;
        temp_undo.old_rot = obj_to_edit.transform.rotation;
        temp_gizmo.transform.Rotate(Vector3.forward, 90);
        obj_to_edit.transform.rotation = temp_gizmo.transform.rotation;
        temp_undo.rot = obj_to_edit.transform.rotation;
        undo_redo_manager.RegisterUndoRendo(temp_undo);
        temp_undo = null;
    }

    /// <summary>
    /// Deletes the edited object when it is deletable and always leaves edit mode.
    /// </summary>
    public void RemoveEditableObject()
    {
        aud.PlayOneShot(click);
        if (obj_to_edit.GetComponent<obj_info>().deletable == true)
        {
            DeleteObject(obj_to_edit);
        }

        ApplyObjToEdit();
    }

    //gizmos

    void InitScaleGizmo(Vector3 screen_pos)
    {
        // Starts a scale drag from the current scale and opens a scale undo record that the mouse
        // release completes.
        state = "move";
        last_mouse_pos = screen_pos;
        temp_scale_vector = obj_to_edit.transform.localScale;
        Vector3 screen_d = main_cam.WorldToScreenPoint(temp_gizmo_trigger.transform.position);
        Vector3 screen_d2 = main_cam.WorldToScreenPoint(temp_gizmo_trigger.transform.position + temp_gizmo_trigger.transform.forward * 3);
        // Direction on screen from a point 3 units along the handle's forward axis back to the
        // handle; a drag toward that point projects to a negative value.
        screen_vector = (screen_d - screen_d2).normalized;
        temp_undo = new UndoRendo();
        temp_undo.action = UndoRedoTupe.scale;
        temp_undo.obj = obj_to_edit;
        temp_undo.obj_id = obj_to_edit.GetComponent<obj_id>().id;
        temp_undo.old_scale = obj_to_edit.transform.localScale;
    }

    /// <summary>
    /// Changes the scale along the handle's axis by the drag. A projected delta of -20 pixels gives
    /// m = -5 and adds axis times 0.5; snapping then rounds x and y of the scale to 0.5.
    /// </summary>
    void ScaleGizmo(Vector3 screen_pos)
    {
        float m = Vector3.Dot(GetMouseDelta(screen_pos), screen_vector) / 4;
        temp_scale_vector += temp_gizmo_trigger.axis * (-m) * 0.1f;
        obj_to_edit.transform.localScale = temp_scale_vector;
        obj_to_edit.transform.localScale = GetSnapPos(obj_to_edit.transform.localScale);
    }

    /// <summary>
    /// Starts a move drag from the gizmo position and opens a move undo record with the old
    /// position.
    /// </summary>
    void InitMoveGizmo(Vector3 screen_pos)
    {
        state = "move";
        last_mouse_pos = screen_pos;
        temp_move_vector = temp_gizmo.transform.position;
        Vector3 screen_d = main_cam.WorldToScreenPoint(temp_gizmo_trigger.transform.position);
        Vector3 screen_d2 = main_cam.WorldToScreenPoint(temp_gizmo_trigger.transform.position + temp_gizmo_trigger.transform.forward * 3);
        screen_vector = (screen_d - screen_d2).normalized;
        temp_undo = new UndoRendo();
        temp_undo.action = UndoRedoTupe.move;
        temp_undo.obj = obj_to_edit;
        temp_undo.obj_id = obj_to_edit.GetComponent<obj_id>().id;
        temp_undo.old_pos = obj_to_edit.transform.position;
    }

    /// <summary>
    /// Moves the gizmo along the handle's axis, in the gizmo's own space. With sensitivity 0.1, a
    /// drag of 20 pixels toward the handle's forward tip gives m = -5 and a step of 0.5 units.
    /// </summary>
    void MoveGizmo(Vector3 screen_pos)
    {
        
        float m = Vector3.Dot(GetMouseDelta(screen_pos) , screen_vector) / 4;
        temp_move_vector +=  temp_gizmo.transform.TransformDirection(temp_gizmo_trigger.axis * (-m) * sensitivity_gizmos);
        // Clamping runs on the unsnapped accumulator, so the reachable area ends at the limits and
        // snapping works inside them.
        temp_move_vector = ClampVector(temp_move_vector);

        temp_gizmo.transform.position = temp_move_vector;
        temp_gizmo.transform.position = GetSnapPos(temp_gizmo.transform.position);
    }

    public void SetSensitivityGizmos(float s)
    {
        sensitivity_gizmos = s;
    }

    /// <summary>
    /// Clamps x and z to plus or minus max_level_xz and y to plus or minus max_level_y; with
    /// defaults, (250, -150, 10) becomes (200, -100, 10).
    /// </summary>
    Vector3 ClampVector(Vector3 v)
    {
        if(v.x > max_level_xz) { v.x = max_level_xz; }
        if (v.x < -max_level_xz) { v.x = -max_level_xz; }
        if (v.z > max_level_xz) { v.z = max_level_xz; }
        if (v.z < -max_level_xz) { v.z = -max_level_xz; }
        if (v.y < -max_level_y) { v.y = -max_level_y; }
        if (v.y > max_level_y) { v.y = max_level_y; }

        return v;
    }

    /// <summary>
    /// Starts a rotate drag and records the old rotation; the pose itself is read from the gizmo
    /// each frame.
    /// </summary>
    void InitRotateGizmo(Vector3 screen_pos)
    {
        state = "move";
        last_mouse_pos = screen_pos;
        temp_undo = new UndoRendo();
        temp_undo.action = UndoRedoTupe.rotate;
        temp_undo.obj = obj_to_edit;
        temp_undo.obj_id = obj_to_edit.GetComponent<obj_id>().id;
        temp_undo.old_rot = obj_to_edit.transform.rotation;
    }

    /// <summary>
    /// Rotates the gizmo about the handle's local axis by the sum of the inverted mouse delta's x
    /// and y.
    /// </summary>
    void RotateGizmo(Vector3 screen_pos)
    {
        Vector3 m = -GetMouseDelta(screen_pos);
        // Without snapping the angle is continuous: a delta of (-10, -5) turns 15 times the
        // sensitivity, 1.5 degrees at 0.1.
        if (snaping == false)
        {
            temp_gizmo.transform.Rotate(temp_gizmo_trigger.axis, (m.x + m.y) * sensitivity_gizmos, Space.Self);
            
        }
        else
        {
            // With snapping, half of each frame's movement accumulates; a delta of (-12, -10) adds
            // 11, reaches 10 and turns 5 degrees. The accumulator resets to 0, so at most one step
            // happens per frame and the overshoot is dropped.
            temp_rot_angle += (m.x + m.y) / 2;
            if (temp_rot_angle >= 10)
            {
                temp_rot_angle = 10;
                temp_gizmo.transform.Rotate(temp_gizmo_trigger.axis, 5, Space.Self);
                
                temp_rot_angle = 0;
            }
            if (temp_rot_angle <= -10)
            {
                temp_rot_angle = -10;
                temp_gizmo.transform.Rotate(temp_gizmo_trigger.axis, -5, Space.Self);
                
                temp_rot_angle = 0;
                
            }
        }
        
    }
    
    /// <summary>
    /// Returns the movement since the previous call and stores the new position, so each drag frame
    /// sees only its own delta.
    /// </summary>
    Vector3 GetMouseDelta(Vector3 mouse_pos)
    {
        mouse_delta = mouse_pos - last_mouse_pos;
        last_mouse_pos = mouse_pos;
        return mouse_delta;
    }
    
    /// <summary>
    /// Highlights the gizmo handle under the mouse, using the gizmo camera and gizmo_layer, and
    /// deselects the previous handle when another one or nothing is hit.
    /// </summary>
    void CheckGizmo(Vector3 screen_pos)
    {
        RaycastHit hit;
        Ray ray = gizmo_camera.ScreenPointToRay(screen_pos);
        if (Physics.Raycast(ray, out hit, 1000f, gizmo_layer))
        {
            // Deselects the old handle only when a different one is now under the mouse, so a
            // steady hover keeps its selection.
            if (temp_gizmo_trigger != null && temp_gizmo_trigger != hit.collider.GetComponent<gizmo_trigger>())
            {
                temp_gizmo_trigger.Select(false);
            }

            temp_gizmo_trigger = hit.collider.GetComponent<gizmo_trigger>();

            if (temp_gizmo_trigger != null)
            {
                temp_gizmo_trigger.Select(true);
            }
        }
        else
        {
            if(temp_gizmo_trigger != null)
            {
                temp_gizmo_trigger.Select(false);
                temp_gizmo_trigger = null;
            }
        }
    }

    /// <summary>
    /// With snapping on, rounds x and y to the nearest 0.5 and leaves z unchanged: 1.3 gives 1.5
    /// and -0.7 gives -0.5. Mathf.Round sends halves to the even integer, so 1.25 gives 1.0.
    /// </summary>
    Vector3 GetSnapPos(Vector3 pos)
    {
        if (snaping == true)
        {
            pos.x = Mathf.Round(pos.x / 0.5f) * 0.5f;
            pos.y = Mathf.Round(pos.y / 0.5f) * 0.5f;
            return pos;
        }
        else
        {
            return pos;
        }
    }

    //сохранение

    public void OpenSaveGUI()
    {
        aud.PlayOneShot(popup);
        editor_main_window.SetActive(false);
        editor_controls_panel_window.SetActive(false);
        editor_save_gui.SetActive(true);
        editor_save_input_window.SetActive(true);
        editor_save_name_allready_window.SetActive(false);

        // Prefills the last used name so saving again keeps the same file.
        if(temp_save_file_name != string.Empty)
        {
            editor_save_input_field.text = temp_save_file_name;
        }

        state = "save";
    }

    /// <summary>
    /// Cancelling forgets the name, so the next FastSave opens the save window again.
    /// </summary>
    public void CanselSave()
    {
        temp_save_file_name = string.Empty;
        CloseSaveGUI();
    }

    /// <summary>
    /// Closes the save window and clears the load scroll shared with the load window, then returns
    /// to building mode.
    /// </summary>
    public void CloseSaveGUI()
    {
        aud.PlayOneShot(click);
        editor_main_window.SetActive(true);
        editor_controls_panel_window.SetActive(true);
        editor_save_gui.SetActive(false);
        editor_save_input_window.SetActive(false);
        editor_save_name_allready_window.SetActive(false);
        ClearLoadScroll(editor_load_buttons_root);
        state = "building";
    }

    /// <summary>
    /// Saves under the remembered name without the overwrite check, or opens the save window when
    /// no name is known.
    /// </summary>
    public void FastSave()
    {
        aud.PlayOneShot(click);
        print("fast_save");
        if (temp_save_file_name == string.Empty)
        {
            print("open_gui");
            OpenSaveGUI();
        }
        else
        {
            print("save_level");
            SaveLevel();
        }
    }

    public void NameInput(string n)
    {
        temp_save_file_name = n;
    }

    /// <summary>
    /// Confirms the save window: an empty name becomes a generated one, an existing level of that
    /// name shows the name-already window, otherwise the level is saved.
    /// </summary>
    public void OkSave()
    {
        aud.PlayOneShot(click);
        if(temp_save_file_name == string.Empty)
        {
            // Generated names are Level followed by a number from 0 to 9998, for example Level42.
            temp_save_file_name = GenName();
        }
        if (CheckName(temp_save_file_name) == false)
        {
            SaveLevel();
        }
        else
        {
            editor_save_input_window.SetActive(false);
            editor_save_name_allready_window.SetActive(true);
        }
    }

    /// <summary>
    /// Writes the level file, then the preview, then closes the window. Save creates the level
    /// folder, so it has to run before CaptureScreen writes the JPEG into it.
    /// </summary>
    public void SaveLevel()
    {
        Save(user_folder, temp_save_file_name);
        CaptureScreen(temp_save_file_name);
        CloseSaveGUI();
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so the suffix is at most 9998.
    /// </summary>
    string GenName()
    {
        string name = "Level";
        name = name + Random.Range(0, 9999).ToString();
        return name;
    }

    /// <summary>
    /// True when a .lev file with this name already exists in its own folder under the user levels
    /// folder.
    /// </summary>
    bool CheckName(string n)
    {
        if (System.IO.File.Exists(Application.persistentDataPath + "/" + user_folder + "/" + n + "/" + n + ".lev"))   
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Renders the screenshot camera into a screen-sized RenderTexture, reads it into a texture and
    /// writes it next to the level file as file_name.jpg.
    /// </summary>
    void CaptureScreen(string file_name)
    {
        screenshot_camera.gameObject.SetActive(true);
        RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24);

        screenshot_camera.targetTexture = rt;
        RenderTexture.active = rt;
        screenshot_camera.Render();

        Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        // ReadPixels reads from RenderTexture.active, which is the camera's target set above.
        tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        tex.Apply();


        // JPEG quality 50 of 100 keeps preview files small.
        var bytes = tex.EncodeToJPG(50);
        System.IO.File.WriteAllBytes(Application.persistentDataPath + "/" + user_folder + "/" + file_name + "/" + file_name + ".jpg", bytes);

        // Resources are released after the file is written: the camera target and active render
        // texture are reset before both textures are destroyed.
        editor_window.gameObject.SetActive(true);
        screenshot_camera.targetTexture = null;
        RenderTexture.active = null;
        screenshot_camera.gameObject.SetActive(false);
        Destroy(rt);
        Destroy(tex);
    }

    /// <summary>
    /// Serializes the level to folder/file_name/file_name.lev under persistentDataPath: Workshop
    /// fields, ball position, finish and battery pose, and each object under root with its id.
    /// </summary>
    void Save(string folder, string file_name)
    {
        LevelSave level_save_data = new LevelSave();
        // From here on the level counts as saved for Workshop uploads.
        level_workshop_name = file_name;

        //set workshop data
        level_save_data.workshop_data = new WorkshopData();
        level_save_data.workshop_data.file_name = file_name;
        level_save_data.workshop_data.title = level_workshop_title;
        level_save_data.workshop_data.description = level_workshop_description;
        level_save_data.workshop_data.pid = level_workshop_pid;

        //get ball position
        level_save_data.ball = new LevelBallObject();
        level_save_data.ball.pos_x = ball.transform.position.x;
        level_save_data.ball.pos_y = ball.transform.position.y;
        level_save_data.ball.pos_z = ball.transform.position.z;

        //get finish position
        level_save_data.finish = new LevelFinishObject();
        GameObject fin = GameObject.FindGameObjectWithTag("finish");
        level_save_data.finish.pos_x = fin.transform.position.x;
        level_save_data.finish.pos_y = fin.transform.position.y;
        level_save_data.finish.pos_z = fin.transform.position.z;
        level_save_data.finish.rot_x = fin.transform.eulerAngles.x;
        level_save_data.finish.rot_y = fin.transform.eulerAngles.y;
        level_save_data.finish.rot_z = fin.transform.eulerAngles.z;

        //get battery position
        level_save_data.battery = new LevelBattery();
        GameObject bat = GameObject.FindGameObjectWithTag("battery");
        level_save_data.battery.pos_x = bat.transform.position.x;
        level_save_data.battery.pos_y = bat.transform.position.y;
        level_save_data.battery.pos_z = bat.transform.position.z;
        level_save_data.battery.rot_x = bat.transform.eulerAngles.x;
        level_save_data.battery.rot_y = bat.transform.eulerAngles.y;
        level_save_data.battery.rot_z = bat.transform.eulerAngles.z;

        //get childs objects
        obj_info[] childs = root_obj.GetComponentsInChildren<obj_info>();
        // Every object with obj_info under root is stored; each must also carry obj_id, whose id
        // links switches to their targets.
        for(int i = 0; i < childs.Length; ++i)
        {
            // Objects with a button component go to the switch list with their flags and links;
            // their scale is not stored. All others go to the simple list.
            button b = childs[i].GetComponent<button>();
            if( b != null)
            {
                LevelSwitchObject temp_switch_object = new LevelSwitchObject();
                temp_switch_object.name = b.gameObject.name;
                temp_switch_object.id = b.GetComponent<obj_id>().id;
                temp_switch_object.is_trigger = b.triggered;
                temp_switch_object.is_on = b.is_on_on_start;
                temp_switch_object.pos_x = b.transform.position.x;
                temp_switch_object.pos_y = b.transform.position.y;
                temp_switch_object.pos_z = b.transform.position.z;
                temp_switch_object.rot_x = b.transform.eulerAngles.x;
                temp_switch_object.rot_y = b.transform.eulerAngles.y;
                temp_switch_object.rot_z = b.transform.eulerAngles.z;
                
                // Links are saved only as target id and default state, not as object references.
                for(int s = 0; s < b.objs.Count; ++s)
                {
                    SwitchInfo switch_info = new SwitchInfo();
                    switch_info.switchsble_id = b.objs[s].id;
                    switch_info.switchable_default = b.objs[s].is_on;
                    temp_switch_object.s_info.Add(switch_info);
                }

                level_save_data.switches_objects.Add(temp_switch_object);
            }
            else
            {
                LevelSimpleObject temp_simple_ob = new LevelSimpleObject();
                temp_simple_ob.name = childs[i].gameObject.name;
                temp_simple_ob.id = childs[i].GetComponent<obj_id>().id;
                temp_simple_ob.pos_x = childs[i].transform.position.x;
                temp_simple_ob.pos_y = childs[i].transform.position.y;
                temp_simple_ob.pos_z = childs[i].transform.position.z;
                temp_simple_ob.rot_x = childs[i].transform.eulerAngles.x;
                temp_simple_ob.rot_y = childs[i].transform.eulerAngles.y;
                temp_simple_ob.rot_z = childs[i].transform.eulerAngles.z;
                temp_simple_ob.scale_x = childs[i].transform.localScale.x;
                temp_simple_ob.scale_y = childs[i].transform.localScale.y;
                temp_simple_ob.scale_z = childs[i].transform.localScale.z;
                level_save_data.simple_objects.Add(temp_simple_ob);

                //get physics info
                phy_obj p = childs[i].GetComponent<phy_obj>();
                // Physics and conveyor direction are filled in only for objects with those
                // components.
                if(p != null)
                {
                    temp_simple_ob.physics = p.use_physics;
                }

                conveyor c = childs[i].GetComponent<conveyor>();
                if(c != null)
                {
                    temp_simple_ob.conv_dir = c.direction;
                }
            }
        }

        // Creates the level folder, including missing parent folders, before the file is created
        // in it.
        CheckDerictory(folder + "/" + file_name);

        // BinaryFormatter writes the whole LevelSave graph; loading reads it back through
        // LevelSaveBinder.
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + "/" + folder + "/" + file_name + "/" + file_name + ".lev");
        bf.Serialize(file, level_save_data);
        file.Close();
    }

    //загрузка

    public void OpenLoadGUI()
    {
        aud.PlayOneShot(click);
        editor_main_window.SetActive(false);
        editor_controls_panel_window.SetActive(false);
        editor_load_gui.SetActive(true);
        // Lists user levels; each button is set to call LoadLevel, and no level is locked because
        // is_story is false.
        LoadLevelsList(Application.persistentDataPath + "/" + user_folder, editor_load_buttons_root, editor_load_button, "LoadLevel", false, Color.black);
        state = "load";
    }

    public void CloseLoadGUI()
    {
        aud.PlayOneShot(click);
        editor_main_window.SetActive(true);
        editor_controls_panel_window.SetActive(true);
        editor_load_gui.SetActive(false);
        ClearLoadScroll(editor_load_buttons_root);
        state = "building";
    }

    //static
    public static void ClearLoadScroll(GameObject scroll_root)
    {
        // Destroys every load button under scroll_root.
        load_button[] buttons = scroll_root.GetComponentsInChildren<load_button>();
        for (int i = 0; i < buttons.Length; ++i)
        {
            Destroy(buttons[i].gameObject);
        }
    }

    //static for story
    public static void LoadLevelsList(string fo, GameObject scroll_root, GameObject button, string func_name, bool is_story, Color lock_color)
    {
        // Rebuilds the list from scratch. The folder fo has to exist, since its subfolders are
        // listed directly.
        ClearLoadScroll(scroll_root);

        DirectoryInfo root_dir = new DirectoryInfo(fo);
        DirectoryInfo[] dirs = root_dir.GetDirectories();
        // Story folders are put in numeric order by their names; user folders keep the order the
        // file system returns.
        if (is_story)
        {
            dirs = SortDirictories(dirs);
        }
        int dirs_count = dirs.Length;
        // Counts story levels from 1 in list order, one per .lev file found.
        int lvl_counter = 1;


        for (int i = 0; i < dirs_count; ++i)
        {
            DirectoryInfo curr_dir = dirs[i];
            FileInfo[] files_in = curr_dir.GetFiles();

            foreach (FileInfo f in files_in)
            {
                // Only .lev files get a button; the folder's JPEG and other files are skipped.
                if (f.Extension == ".lev")
                {
                    string name = Path.GetFileNameWithoutExtension(f.Name);
                    GameObject l_button = Instantiate(button);
                    l_button.transform.SetParent(scroll_root.transform);
                    l_button.transform.localScale = new Vector3(1, 1, 1);

                    //set name
                    l_button.transform.Find("name").GetComponent<Text>().text = name;

                    //set ico
                    Texture2D tex = new Texture2D(2, 2);
                    // The preview has to be named like the level and sit in the same folder, since
                    // ReadAllBytes throws when the file is missing.
                    tex.LoadImage(File.ReadAllBytes(curr_dir.FullName + "/" + name + ".jpg"));
                    Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    l_button.transform.Find("ico").GetComponent<Image>().sprite = sprite;

                    load_button lb = l_button.GetComponent<load_button>();
                    if (lb != null)
                    {
                        // The button keeps the full file path and the name of the method to call
                        // with it.
                        lb.file_name = f.FullName;
                        lb.load_func_name = func_name;
                    }

                    //если это история
                    if (is_story)
                    {
                        // Story levels numbered above the saved CurLevel are locked and dimmed;
                        // with CurLevel 3 the fourth and later are locked. PlayerPrefs.GetInt
                        // returns 0 for a missing key, which locks all of them.
                        if (lvl_counter > PlayerPrefs.GetInt("CurLevel"))
                        {
                            l_button.GetComponent<Button>().interactable = false;
                            l_button.transform.Find("lock").gameObject.SetActive(true);
                            l_button.transform.Find("ico").GetComponent<Image>().color = lock_color;
                        }

                        lvl_counter++;
                    }
                }
            }
        }    
    }

    /// <summary>
    /// Returns only subfolders named 1, 2, 3 and so on in numeric order, looking for names up to
    /// the input count. For 2, 1 and extra the result is 1, 2; for 1 and 3, only 1 is kept because
    /// 3 is above the count of two.
    /// </summary>
    public static DirectoryInfo[] SortDirictories(DirectoryInfo[] root)
    {
        List<DirectoryInfo> temp_list = new List<DirectoryInfo>();

        // For each expected number i + 1, every folder is scanned; Contains stops a folder from
        // being added twice.
        for(int i = 0; i < root.Length; ++i)
        {
            for(int j = 0; j < root.Length; ++j)
            {
                if(temp_list.Contains(root[j]) == false)
                {
                    if ((i + 1).ToString() == root[j].Name)
                    {
                        temp_list.Add(root[j]);
                    }
                }
            }
        }

        // Copies the ordered list into a new array of exactly the matched count.
        root = new DirectoryInfo[temp_list.Count];
        for (int i = 0; i < root.Length; ++i)
        {
            root[i] = temp_list[i];
        }

        return root;
    }
    
    //Load Level

    void LoadLevel(string file_name)
    {
        // Loads into this editor with its palette, root and button prefabs; is_story false also
        // creates the switch and conveyor edit buttons.
        Load(file_name, objs, root_obj, switch_edit_buttons, switch_edit_button, conveyor_edit_button, false);
        // Remembers the base name so FastSave writes back to the same level.
        temp_save_file_name = Path.GetFileNameWithoutExtension(file_name);
        CloseLoadGUI();
    }

    /// <summary>
    /// Replaces the current level with the one in file_name; a missing file leaves the scene
    /// untouched. Static so other scenes can pass their own palette and roots.
    /// </summary>
    public static void Load(string file_name, GameObject[] objs_list, GameObject root, GameObject sw_root, GameObject sw_butt, GameObject conv_butt, bool is_story)
    {
        if (File.Exists(file_name))
        {
            LevelSave data = new LevelSave();
            BinaryFormatter bf = new BinaryFormatter();
            // The binder rejects types outside the allowed set, which makes Deserialize throw
            // before any object of that type is built.
            bf.Binder = new LevelSaveBinder();
            FileStream file = File.Open(file_name, FileMode.Open);
            try
            {
                
                // The scene is cleared only after Deserialize returns, so a read that throws
                // leaves the current level in place.
                data = (LevelSave)bf.Deserialize(file);
                RemoveAll();
                
            }
            catch (System.ArgumentNullException)
            {
            }
            finally
            {
                // The stream is closed on every path out of the try block.
                file.Close();
            }

            //get workshop data
            LoadWorkshopData(data.workshop_data);
            // Ball, finish and battery are existing scene objects found by tag; only their pose
            // changes.
            LoadBall(data.ball);
            LoadFinish(data.finish);
            LoadBattery(data.battery);
            // Simple objects are created before switches, so the objects switches refer to by id
            // already exist when GetObjsByIds runs.
            LoadSimpleObjects(data.simple_objects, objs_list, root, sw_root, conv_butt, is_story);
            LoadSwitches(data.switches_objects, objs_list, root, sw_root, sw_butt, is_story);
        }
    }

    /// <summary>
    /// Passes the Workshop fields to the editor instance when one exists in the scene.
    /// </summary>
    static void LoadWorkshopData(WorkshopData wd)
    {
        constructor c = FindObjectOfType<constructor>();
        if(c != null)
        {
            c.GetWorkshopData(wd);
        }
    }

    /// <summary>
    /// Takes over title, description, id and name from a loaded level; a file without Workshop data
    /// leaves the current values.
    /// </summary>
    public void GetWorkshopData(WorkshopData wd)
    {
        if (wd != null)
        {
            level_workshop_title = wd.title;
            level_workshop_description = wd.description;
            level_workshop_pid = wd.pid;
            level_workshop_name = wd.file_name;
        }
    }

    /// <summary>
    /// Creates each saved switch from the prefab with the same name, restores pose, id, flags and
    /// links, and in the editor also adds its edit button.
    /// </summary>
    static void LoadSwitches(List<LevelSwitchObject> sws, GameObject[] objs, GameObject root, GameObject sw_root, GameObject sw_butt, bool is_story)
    {
        foreach (LevelSwitchObject so in sws)
        {
            for (int j = 0; j < objs.Length; ++j)
            {
                // Entries whose name matches no prefab create nothing, and each prefab with a
                // matching name creates one instance.
                if (so.name == objs[j].name)
                {
                    //create simple object
                    Vector3 pos = new Vector3(so.pos_x, so.pos_y, so.pos_z);
                    Vector3 rot = new Vector3(so.rot_x, so.rot_y, so.rot_z);
                    GameObject obj = Instantiate(objs[j]);
                    obj.name = objs[j].name;
                    obj.transform.SetParent(root.transform);
                    obj.transform.position = pos;
                    obj.transform.eulerAngles = rot;
                    // The saved id is assigned directly, not through SetID.
                    obj_id obj_id = obj.AddComponent<obj_id>();
                    obj_id.id = so.id;

                    button b = obj.GetComponent<button>();
                    b.triggered = so.is_trigger;
                    b.is_on_on_start = so.is_on;

                    for (int sws_i = 0; sws_i < so.s_info.Count; ++sws_i)
                    {
                        SwitchObject temp_s_o = new SwitchObject();
                        temp_s_o.id = so.s_info[sws_i].switchsble_id;
                        temp_s_o.is_on = so.s_info[sws_i].switchable_default;
                        b.objs.Add(temp_s_o);
                    }

                    // Links now hold only ids and defaults; GetObjsByIds is called after all of
                    // them are added.
                    b.GetObjsByIds();

                    // Story play skips the editor buttons.
                    if (is_story == false)
                    {
                        GameObject new_button = Instantiate(sw_butt);
                        new_button.transform.SetParent(sw_root.transform);
                        new_button.transform.localScale = Vector3.one;
                        new_button.GetComponent<edit_switch_button>().target = b;
                        new_button.GetComponent<edit_switch_button>().Init(sw_root.GetComponent<RectTransform>());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Creates each saved simple object from the prefab with the same name and restores pose,
    /// scale, id, physics flag and conveyor direction.
    /// </summary>
    static void LoadSimpleObjects(List<LevelSimpleObject> sos, GameObject[] objs, GameObject root, GameObject sw_root, GameObject conv_butt, bool is_story)
    {
        foreach (LevelSimpleObject so in sos)
        {
            for (int i = 0; i < objs.Length; ++i)
            {
                // Unknown names create nothing, and each prefab sharing the name creates one
                // instance.
                if (objs[i].name == so.name)
                {
                    //create simple object
                    Vector3 pos = new Vector3(so.pos_x, so.pos_y, so.pos_z);
                    Vector3 rot = new Vector3(so.rot_x, so.rot_y, so.rot_z);
                    Vector3 scale = new Vector3(so.scale_x, so.scale_y, so.scale_z);
                    GameObject obj = Instantiate(objs[i]);
                    obj.name = objs[i].name;
                    obj.transform.SetParent(root.transform);
                    obj.transform.position = pos;
                    obj.transform.eulerAngles = rot;
                    // Rotation comes back through Euler angles, the same form Save wrote.
                    obj.transform.localScale = scale;
                    obj_id obj_id = obj.AddComponent<obj_id>();
                    obj_id.id = so.id;

                    //Set Physics

                    phy_obj p = obj.GetComponent<phy_obj>();
                    if (p != null)
                    {
                        p.use_physics = so.physics;
                    }

                    conveyor c = obj.GetComponent<conveyor>();
                    if(c != null)
                    {
                        c.direction = so.conv_dir;
                        if (is_story == false)
                        {
                            GameObject new_button = Instantiate(conv_butt);
                            new_button.transform.SetParent(sw_root.transform);
                            new_button.transform.localScale = Vector3.one;
                            new_button.GetComponent<change_conveyor_dir>().target = c;
                            new_button.GetComponent<change_conveyor_dir>().Init(sw_root.GetComponent<RectTransform>());
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves the object tagged Player to the saved ball position.
    /// </summary>
    static void LoadBall(LevelBallObject bo)
    {
        GameObject ball = GameObject.FindGameObjectWithTag("Player");
        Vector3 pos = new Vector3(bo.pos_x, bo.pos_y, bo.pos_z);

        ball.transform.position = pos;
    }

    /// <summary>
    /// Moves and rotates the object tagged battery to its saved pose.
    /// </summary>
    static void LoadBattery(LevelBattery lb)
    {
        GameObject bat = GameObject.FindGameObjectWithTag("battery");
        Vector3 pos = new Vector3(lb.pos_x, lb.pos_y, lb.pos_z);
        Vector3 rot = new Vector3(lb.rot_x, lb.rot_y, lb.rot_z);

        bat.transform.position = pos;
        bat.transform.eulerAngles = rot;
    }

    /// <summary>
    /// Moves and rotates the object tagged finish to its saved pose.
    /// </summary>
    static void LoadFinish(LevelFinishObject fo)
    {
        GameObject fin = GameObject.FindGameObjectWithTag("finish");
        Vector3 pos = new Vector3(fo.pos_x, fo.pos_y, fo.pos_z);
        Vector3 rot = new Vector3(fo.rot_x, fo.rot_y, fo.rot_z);

        fin.transform.position = pos;
        fin.transform.eulerAngles = rot;
    }

    //works with directories
    static void CheckDerictory(string folder)
    {
        // Creates the folder under persistentDataPath when missing; CreateDirectory also creates
        // missing parent folders.
        if (!Directory.Exists(Application.persistentDataPath + "/" + folder))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/" + folder);
        }
    }

    /// <summary>
    /// Deletes the whole folder that holds file n, with everything in it; for user_levels/A/A.lev
    /// that is user_levels/A.
    /// </summary>
    void RemoveSave(string n)
    {
        string folder = Path.GetDirectoryName(n);
        Directory.Delete(folder, recursive: true);
    }
}

//limits level files to the game's own types
class LevelSaveBinder : SerializationBinder
{
    /// <summary>
    /// Called for each type named in a level stream. It allows types from the assembly holding
    /// LevelSave or PublishedFileId_t, and generic List types from the core library whose element
    /// type passes IsAllowedType.
    /// </summary>
    public override System.Type BindToType(string assemblyName, string typeName)
    {
        // Only the simple assembly name is compared, so version and key differences do not matter.
        string asm = new AssemblyName(assemblyName).Name;
        // A List of LevelSimpleObject or of int passes; a dictionary fails because its name does
        // not start with the List prefix.
        bool allowed = IsGameAssembly(asm)
            || (asm == typeof(List<int>).Assembly.GetName().Name && typeName.StartsWith("System.Collections.Generic.List`1")
                && IsAllowedType(System.Type.GetType(typeName + ", " + assemblyName, false)));

        // Throwing here stops Deserialize before an object of the rejected type is created.
        if (!allowed)
        {
            throw new SerializationException("Type not allowed in level file: " + typeName);
        }

        // Returning null lets the formatter resolve the allowed type itself.
        return null;
    }

    /// <summary>
    /// True for the assembly that defines LevelSave and for the one that defines PublishedFileId_t.
    /// </summary>
    static bool IsGameAssembly(string asm)
    {
        return asm == typeof(LevelSave).Assembly.GetName().Name
            || asm == typeof(PublishedFileId_t).Assembly.GetName().Name;
    }

    /// <summary>
    /// Decides whether a List element type is acceptable: a game type, a primitive, a string, or
    /// another List whose element is acceptable; an unresolved type gives false.
    /// </summary>
    static bool IsAllowedType(System.Type t)
    {
        if (t == null) return false;
        if (IsGameAssembly(t.Assembly.GetName().Name)) return true;
        // IsPrimitive covers int, float, bool and similar, but not decimal or enums.
        if (t.IsPrimitive || t == typeof(string)) return true;
        // Nested lists are checked level by level, so a List of List of int passes and a List of
        // List of object fails.
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
        {
            return IsAllowedType(t.GetGenericArguments()[0]);
        }
        return false;
    }
}
