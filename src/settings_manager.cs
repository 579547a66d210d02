/*
 * Keeps one settings object alive across scenes that loads saved audio, video and control choices
 * from a JSON file in the persistent data folder. It shows those choices in its UI panels and
 * applies them to the post-processing profile, the screen, the scene's audio sources and the
 * scene's player and joystick components. Awake finds the UI controls, builds the resolution list
 * and loads the save; after each later scene load it finds that scene's components again,
 * re-applies the controller and key settings and rescans audio sources at the end of the frame.
 * Panel changes take effect at once but reach the file only through ApplySettings. Rebinding a key
 * works in two steps: a Set… handler records which slot to fill, and Update waits for the next key
 * press.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.PostProcessing;
using System.IO;
using XInputDotNetPure;

public class settings_manager : MonoBehaviour {

    //settings management file
    string file_name;
    //audio
    float[] sounds_start_volumes;
    /// <summary>
    /// Chosen during the audio scan as the source carrying a music_manager component, and
    /// robo_audio as the one carrying ball_voice; either stays null in a scene without one.
    /// </summary>
    AudioSource music_audio;
    float music_start_volume;
    AudioSource robo_audio;
    float robo_voise_volume;

    GameObject main_window;
    GameObject audio_settings;
    GameObject video_settings;
    GameObject controls_settings;

    Slider sounds_slider;
    Slider music_slider;
    Slider robo_voice_slider;

    List<AudioSource> sounds_audios = new List<AudioSource>();
    /// <summary>
    /// Slider values that are kept and saved. Sound effects play at start volume times their
    /// multiplier, while music and voice take their multiplier as the volume itself.
    /// </summary>
    float sounds_volume_multipler = 1.0f;
    float music_multipler = 1.0f;
    float robo_voise_multipler = 1.0f;

    //video settings pars
    bool fullscreen = true;

    Toggle fulscreen_toggle;
    Toggle anti_a_toggle;
    Toggle ao_toggle;
    Toggle mb_toggle;
    Toggle bloom_toggle;
    Toggle cg_toggle;

    


    main_menu main_menu_script;
    story_level story_level_script;
    //get scripts
    camera_folow cam_control;
    bot_control player_controler;
    joystic_manager joy_man;




    //link to pp profile
    public PostProcessingProfile pp_profile;

    //curent models link
    AntialiasingModel aa_model;
    AmbientOcclusionModel ao_model;
    MotionBlurModel mb_model;
    BloomModel bloom_model;
    ColorGradingModel cg_model;

    //resolution settings
    List<Resolution> resolutions = new List<Resolution>();
    /// <summary>
    /// -1 means no resolution has been chosen yet, and loading then maps it to native_resolution,
    /// the index in the filtered list of the mode that equals the current one (0 if none does).
    /// </summary>
    int resolution_index = -1;
    int native_resolution;



    Dropdown resolution_drop;

    //controls pars
    float camera_sensetivity = 10;
    float zoom_sensetivity = 5;
    /// <summary>
    /// Joystick choices stored as dropdown indices and passed to joystic_manager whenever the scene
    /// has one.
    /// </summary>
    int cam_move_index;
    int ball_move_index;
    int catch_joy_button;
    int magnet_joy_button;

    Dropdown cam_control_drop;
    Dropdown ball_move_drop;
    Dropdown catch_joy_drop;
    Dropdown magnet_joy_drop;



    Slider cam_meve_slider;
    Slider zoom_slider;

    //ball controll
    BallControllButtons bb;

    Text fwd_pb_text;
    Text fwd_ab_text;
    Text back_pb_text;
    Text back_ab_text;
    Text left_pb_text;
    Text left_ab_text;
    Text right_pb_text;
    Text right_ab_text;
    Text catch_pb_text;
    Text catch_ab_text;
    Text magnet_pb_text;
    Text magnet_ab_text;

    GameObject input_shade;
    /// <summary>
    /// Empty while no rebind is pending; otherwise holds the slot name that SetKey will fill with
    /// the next key press.
    /// </summary>
    string get_button_state = string.Empty;

    /// <summary>
    /// Gates the click and toggle sounds; it is held false while settings are applied from code, so
    /// only user actions are heard.
    /// </summary>
    bool can_sound = false;
    Button first_button;

    /// <summary>
    /// GetResolutions must run before LoadSettings, because loading sets resolution_drop.value and
    /// may fall back to native_resolution, both of which need the filtered list and its dropdown
    /// options.
    /// </summary>
    private void Awake()
    {
        //dont destroy
        DontDestroyOnLoad(gameObject);

        //get pp profile models
        aa_model = pp_profile.antialiasing;
        ao_model = pp_profile.ambientOcclusion;
        mb_model = pp_profile.motionBlur;
        bloom_model = pp_profile.bloom;
        cg_model = pp_profile.colorGrading;

        //get game objects
        main_window = transform.Find("settings").gameObject;
        // Looked up from this object's own transform by full path, unlike the panels below, which
        // are found under main_window.
        first_button = transform.Find("settings/panel_buttons/audio").GetComponent<Button>();

        audio_settings = main_window.transform.Find("settings/audio").gameObject;
        video_settings = main_window.transform.Find("settings/video").gameObject;
        controls_settings = main_window.transform.Find("settings/controls").gameObject;

        sounds_slider = audio_settings.transform.Find("sounds").GetComponent<Slider>();
        music_slider = audio_settings.transform.Find("music").GetComponent<Slider>();
        robo_voice_slider = audio_settings.transform.Find("voice").GetComponent<Slider>();

        fulscreen_toggle = video_settings.transform.Find("toggles/fullscreen").GetComponent<Toggle>();
        anti_a_toggle = video_settings.transform.Find("toggles/anti").GetComponent<Toggle>();
        ao_toggle = video_settings.transform.Find("toggles/ao").GetComponent<Toggle>();
        mb_toggle = video_settings.transform.Find("toggles/mb").GetComponent<Toggle>();
        bloom_toggle = video_settings.transform.Find("toggles/bloom").GetComponent<Toggle>();
        cg_toggle = video_settings.transform.Find("toggles/cg").GetComponent<Toggle>();

        resolution_drop = video_settings.transform.Find("toggles/res").GetComponent<Dropdown>();

        cam_control_drop = controls_settings.transform.Find("joystick/cam_move").GetComponent<Dropdown>();
        ball_move_drop = controls_settings.transform.Find("joystick/player_move").GetComponent<Dropdown>();
        catch_joy_drop = controls_settings.transform.Find("joystick/catch").GetComponent<Dropdown>();
        magnet_joy_drop = controls_settings.transform.Find("joystick/magnet").GetComponent<Dropdown>();

        cam_meve_slider = controls_settings.transform.Find("keyboard/sens").GetComponent<Slider>();
        zoom_slider = controls_settings.transform.Find("keyboard/sens_zoom").GetComponent<Slider>();

        fwd_pb_text = controls_settings.transform.Find("keyboard/fwd/pos/Text").GetComponent<Text>();
        fwd_ab_text = controls_settings.transform.Find("keyboard/fwd/alt/Text").GetComponent<Text>();
        back_pb_text = controls_settings.transform.Find("keyboard/back/pos/Text").GetComponent<Text>();
        back_ab_text = controls_settings.transform.Find("keyboard/back/alt/Text").GetComponent<Text>();
        left_pb_text = controls_settings.transform.Find("keyboard/left/pos/Text").GetComponent<Text>();
        left_ab_text = controls_settings.transform.Find("keyboard/left/alt/Text").GetComponent<Text>();
        right_pb_text = controls_settings.transform.Find("keyboard/right/pos/Text").GetComponent<Text>();
        right_ab_text = controls_settings.transform.Find("keyboard/right/alt/Text").GetComponent<Text>();
        catch_pb_text = controls_settings.transform.Find("keyboard/catch/pos/Text").GetComponent<Text>();
        catch_ab_text = controls_settings.transform.Find("keyboard/catch/alt/Text").GetComponent<Text>();
        magnet_pb_text = controls_settings.transform.Find("keyboard/magnet/pos/Text").GetComponent<Text>();
        magnet_ab_text = controls_settings.transform.Find("keyboard/magnet/alt/Text").GetComponent<Text>();

        input_shade = main_window.transform.Find("settings/input_shade").gameObject;

        file_name = Application.persistentDataPath + "/settings.sav";


        GetResolutions();

        LoadSettings();

        SceneManager.sceneLoaded +=  SceneLoaded;

    }

    

    //audio, vedeo and controll open/close/apply functions
    #region settings open/close

    public void OpenSettings()
    {
        // Opening the window always shows the audio panel first.
        main_window.SetActive(true);
        OpenAudioSettings();
    }

    public void OpenAudioSettings()
    {
        // With a joystick active, the audio tab button is selected so a controller has a focused
        // element to navigate from.
        if (joystic_manager.JousticEnabled())
        {
            first_button.Select();
        }
        ClickSound();
        // Every panel is closed first, so only one of the three is active at a time.
        CloseAllSettings();
        audio_settings.SetActive(true);
    }

    public void OpenVideoSettings()
    {
        ClickSound();
        CloseAllSettings();
        video_settings.SetActive(true);
    }
    
    public void OpenControlsSettings()
    {
        ClickSound();
        CloseAllSettings();
        controls_settings.SetActive(true);
    }


    void CloseAllSettings()
    {
        audio_settings.SetActive(false);
        video_settings.SetActive(false);
        controls_settings.SetActive(false);
    }

    /// <summary>
    /// The only path that writes the settings file; panel changes are already live, but they are
    /// lost on restart unless applied here.
    /// </summary>
    public void ApplySettings()
    {
        ClickSound();
        SaveSettings();
    }

    /// <summary>
    /// Closing does not save. The close is reported to the current scene's story_level or main_menu
    /// script, each null-checked because either may be absent.
    /// </summary>
    public void CloseSettings()
    {
        ClickSound();
        CloseAllSettings();
        main_window.SetActive(false);
        if (story_level_script != null)
        {
            story_level_script.CloseSettings();
        }
        if (main_menu_script != null)
        {
            main_menu_script.CloseSettings();
        }
    }
    #endregion


    /// <summary>
    /// Copies a save into the fields, the UI controls and the live systems. can_sound stays false
    /// throughout, so the Set… calls below and any listeners that run when the controls change make
    /// no sound. The resolution is only selected in the dropdown; this method does not call
    /// Screen.SetResolution.
    /// </summary>
    public void SetSettingsData(SettingsSave s)
    {
        //audio settings load
        can_sound = false;
        sounds_volume_multipler = s.sounds_volume;
        music_multipler = s.music_volume;
        robo_voise_multipler = s.robo_volume;

        sounds_slider.value = sounds_volume_multipler;
        music_slider.value = music_multipler;
        robo_voice_slider.value = robo_voise_multipler;

        resolution_index = s.res_index;
        // Example: a fresh save has res_index -1, and if the current mode is entry 1 of the
        // filtered list, resolution_index becomes 1 and dropdown option 1 is shown.
        if (resolution_index == -1)
        {
            resolution_index = native_resolution;
        }
        resolution_drop.value = resolution_index;

        fullscreen = s.full_screen_mode;

        fulscreen_toggle.isOn = fullscreen;

        // The window mode is applied directly rather than waiting for the toggle.
        SetFullScreen(fullscreen);

        anti_a_toggle.isOn = s.anti_a;
        ao_toggle.isOn = s.ao;
        mb_toggle.isOn = s.mb;
        bloom_toggle.isOn = s.bloom;
        cg_toggle.isOn = s.cg;

        // Post-processing flags are applied to the profile models here as well as shown on the
        // toggles.
        SetAntiA(s.anti_a);
        SetAO(s.ao);
        SetMB(s.mb);
        SetBloom(s.bloom);
        SetCG(s.cg);

        camera_sensetivity = s.cam_move_sensetivity;
        zoom_sensetivity = s.cam_zoom_speed;

        cam_move_index = s.camera_move_index;
        ball_move_index = s.ball_move_index;
        catch_joy_button = s.catch_joy_button;
        magnet_joy_button = s.magnet_joy_button;

        cam_control_drop.value = cam_move_index;
        ball_move_drop.value = ball_move_index;
        catch_joy_drop.value = catch_joy_button;
        magnet_joy_drop.value = magnet_joy_button;

        cam_meve_slider.value = camera_sensetivity;
        zoom_slider.value = zoom_sensetivity;

        bb = s.bb;

        // Also pushes the loaded bindings to the player controller if one has been found.
        SetButtonsNames();

        can_sound = true;
    }

    IEnumerator WaitForSound()
    {
        yield return new WaitForSeconds(5f);
        can_sound = true;
    }

    #region keyboard button settings

    /// <summary>
    /// Shows each binding's KeyCode name on its button, then applies all bindings to the player; it
    /// runs after loading and after every rebind.
    /// </summary>
    void SetButtonsNames()
    {
        fwd_pb_text.text = bb.fwd_pb.ToString();
        fwd_ab_text.text = bb.fwd_ab.ToString();

        back_pb_text.text = bb.back_pb.ToString();
        back_ab_text.text = bb.back_ab.ToString();

        left_pb_text.text = bb.left_pb.ToString();
        left_ab_text.text = bb.left_ab.ToString();

        right_pb_text.text = bb.right_pb.ToString();
        right_ab_text.text = bb.right_ab.ToString();

        catch_pb_text.text = bb.catch_pb.ToString();
        catch_ab_text.text = bb.catch_ab.ToString();

        magnet_pb_text.text = bb.magnet_pb.ToString();
        magnet_ab_text.text = bb.magnet_ab.ToString();

        SetBallButtons();
    }


    /// <summary>
    /// Each of the twelve slot handlers only starts a rebind: it records the slot name and shows
    /// input_shade, and Update captures the key.
    /// </summary>
    public void SetFWDPB()
    {
        ClickSound();
        get_button_state = "fwdpb";
        input_shade.SetActive(true);
    }
    public void SetFWDAB()
    {
        ClickSound();
        get_button_state = "fwdab";
        input_shade.SetActive(true);
    }
    public void SetBackPB()
    {
        ClickSound();
        get_button_state = "backpb";
        input_shade.SetActive(true);
    }
    public void SetBackAb()
    {
        ClickSound();
        get_button_state = "backab";
        input_shade.SetActive(true);
    }
    public void SetLeftPB()
    {
        ClickSound();
        get_button_state = "leftpb";
        input_shade.SetActive(true);
    }
    public void SetLeftAB()
    {
        ClickSound();
        get_button_state = "leftab";
        input_shade.SetActive(true);
    }
    public void SetRightPB()
    {
        ClickSound();
        get_button_state = "rightpb";
        input_shade.SetActive(true);
    }
    public void SetRightAB()
    {
        ClickSound();
        get_button_state = "rightab";
        input_shade.SetActive(true);
    }
    public void SetCatchPB()
    {
        ClickSound();
        get_button_state = "catchpb";
        input_shade.SetActive(true);
    }
    public void SetCatchAB()
    {
        ClickSound();
        get_button_state = "catchab";
        input_shade.SetActive(true);
    }
    public void SetMagnetPB()
    {
        ClickSound();
        get_button_state = "magnetpb";
        input_shade.SetActive(true);
    }
    public void SetMagnetAB()
    {
        ClickSound();
        get_button_state = "magnetab";
        input_shade.SetActive(true);
    }


    /// <summary>
    /// Polls every frame while a rebind is pending. The first frame with any key press ends the
    /// wait: Escape cancels and leaves the binding unchanged, and any other key is stored. Either
    /// way the shade is hidden and the state is cleared.
    /// </summary>
    private void Update()
    {
        if (get_button_state != string.Empty)
        {
            KeyCode curent_key = GetAnyKey();
            if (curent_key != KeyCode.None)
            {
                if (curent_key != KeyCode.Escape)
                {
                    SetKey(get_button_state, curent_key);
                }
                get_button_state = string.Empty;
                input_shade.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Compares state against the twelve slot names; an unmatched state changes no binding but
    /// still refreshes the labels. The new key is live at once and is saved only by ApplySettings.
    /// </summary>
    void SetKey(string state, KeyCode key)
    {
        if (state == "fwdpb")
        {
            bb.fwd_pb = key;
        }
        if (state == "fwdab")
        {
            bb.fwd_ab = key;
        }
        if (state == "backpb")
        {
            bb.back_pb = key;
        }
        if (state == "backab")
        {
            bb.back_ab = key;
        }
        if (state == "leftpb")
        {
            bb.left_pb = key;
        }
        if (state == "leftab")
        {
            bb.left_ab = key;
        }
        if (state == "rightpb")
        {
            bb.right_pb = key;
        }
        if (state == "rightab")
        {
            bb.right_ab = key;
        }
        if (state == "catchpb")
        {
            bb.catch_pb = key;
        }
        if (state == "catchab")
        {
            bb.catch_ab = key;
        }
        if (state == "magnetpb")
        {
            bb.magnet_pb = key;
        }
        if (state == "magnetab")
        {
            bb.magnet_ab = key;
        }
        SetButtonsNames();
    }

    /// <summary>
    /// Tests every KeyCode value for a press in this frame; when several are pressed together, the
    /// one latest in enum order wins. Mouse and joystick buttons are KeyCode values too, so they
    /// can be captured as bindings. Returns None when nothing was pressed.
    /// </summary>
    KeyCode GetAnyKey()
    {
        KeyCode kc = KeyCode.None;
        foreach (KeyCode kc_kod in System.Enum.GetValues(typeof(KeyCode)))
        {
            if (Input.GetKeyDown(kc_kod))
            {
                kc = kc_kod;
            }
        }
        return kc;
    }
    #endregion

    #region Controllers settings

    /// <summary>
    /// The index is stored even when the scene has no joystic_manager, so LoadControllers can pass
    /// it on after the next scene load. The other three joystick setters below work the same way.
    /// </summary>
    public void SetCamMoveType(int i)
    {
        ClickSound();
        cam_move_index = i;
        if (joy_man != null)
        {
            joy_man.SetCamMoveIndex(cam_move_index);
        }
    }

    public void SetBallMoveType(int i)
    {
        ClickSound();
        ball_move_index = i;
        if (joy_man != null)
        {
            joy_man.SetBallMoveIndex(ball_move_index);
        }
    }

    public void SetCatchButton(int i)
    {
        ClickSound();
        catch_joy_button = i;
        if (joy_man != null)
        {
            joy_man.SetCatchButton(catch_joy_button);
        }
    }

    public void SetMagnetButton(int i)
    {
        ClickSound();
        magnet_joy_button = i;
        if (joy_man != null)
        {
            joy_man.SetMagnetButton(magnet_joy_button);
        }
    }
    #endregion

    #region Vedeo settings
    /// <summary>
    /// Appends one "WIDTHxHEIGHT" option per entry, such as "1920x1080", so option indices match
    /// list indices; the options are added after any that the dropdown already holds.
    /// </summary>
    void FullResDrop() //create resolution array
    {
        List<Dropdown.OptionData> dropOptions = new List<Dropdown.OptionData>();
        for (int i = 0; i < resolutions.Count; i++) 
        {
            Dropdown.OptionData d = new Dropdown.OptionData();
            d.text = resolutions[i].width.ToString() + "x" + resolutions[i].height.ToString();
            dropOptions.Add(d);

        }
            resolution_drop.AddOptions(dropOptions);


    }
    #endregion

    /// <summary>
    /// Finds the per-scene components again after every load; any of them may be null in a scene
    /// without it, and each use checks for that. Audio is rescanned by a coroutine instead of
    /// during this call.
    /// </summary>
    private void SceneLoaded(Scene s, LoadSceneMode m)
    {
        main_menu_script = FindObjectOfType<main_menu>();
        story_level_script = FindObjectOfType<story_level>();
        cam_control = FindObjectOfType<camera_folow>();
        player_controler = FindObjectOfType<bot_control>();
        joy_man = FindObjectOfType<joystic_manager>();

        LoadControllers();

        StartCoroutine(GetAllAudioSources());
    }

    /// <summary>
    /// Reuses the public setters with the stored values, so can_sound is switched off around them
    /// to keep them silent.
    /// </summary>
    void LoadControllers()
    {
        can_sound = false;
        SetCamMoveType(cam_move_index);
        SetBallMoveType(ball_move_index); 
        SetCatchButton(catch_joy_button); 
        SetMagnetButton(magnet_joy_button);

        SetBallButtons();
        can_sound = true;
    }

    /// <summary>
    /// Copies each _pb key to the player's main field and each _ab key to its alt_ field; it does
    /// nothing when the scene has no bot_control.
    /// </summary>
    void SetBallButtons()
    {
        if (player_controler != null)
        {
            player_controler.move_up = bb.fwd_pb;
            player_controler.alt_move_up = bb.fwd_ab;
            player_controler.move_down = bb.back_pb;
            player_controler.alt_move_down = bb.back_ab;
            player_controler.move_left = bb.left_pb;
            player_controler.alt_move_left = bb.left_ab;
            player_controler.move_right = bb.right_pb;
            player_controler.alt_move_right = bb.right_ab;
            player_controler.cach_button = bb.catch_pb;
            player_controler.catch_alt_button = bb.catch_ab;
            player_controler.magnet_button = bb.magnet_pb;
            player_controler.magnet_alt_button = bb.magnet_ab;
        }
    }

    /// <summary>
    /// After the end of the frame, sorts every AudioSource: one with music_manager becomes the
    /// music source, one with ball_voice becomes the voice source, and all others go to
    /// sounds_audios. If several sources carry the same component, the last one found is kept.
    /// </summary>
    IEnumerator GetAllAudioSources()
    {
        yield return new WaitForEndOfFrame();
        AudioSource[] auds = FindObjectsOfType<AudioSource>();
        // the kept sources go back to their start volumes before these are read again
        for (int i = 0; i < sounds_audios.Count; i++)
        {
            // Sources destroyed with the previous scene are skipped. Example: a source that starts
            // at 0.8 under multiplier 0.5 plays at 0.4; if it survives the load and were read
            // again without this reset, 0.4 would be stored as its start and the next scan would
            // set it to 0.2.
            if (sounds_audios[i] != null)
            {
                sounds_audios[i].volume = sounds_start_volumes[i];
            }
        }
        sounds_audios.Clear();


        for (int i = 0; i < auds.Length; i++)
        {
            if (auds[i].GetComponent<music_manager>() == null && auds[i].GetComponent<ball_voice>() == null)
            {
                sounds_audios.Add(auds[i]);
            }
            if (auds[i].GetComponent<music_manager>() != null)
            {
                music_audio = auds[i];
            }
            if (auds[i].GetComponent<ball_voice>() != null)
            {
                robo_audio = auds[i];
            }
        }
        // Start volumes are read after the reset and before any multiplier is applied, so they
        // hold unscaled values.
        sounds_start_volumes = new float[sounds_audios.Count];
        for (int i = 0; i < sounds_start_volumes.Length; i++)
        {
            sounds_start_volumes[i] = sounds_audios[i].volume;
        }
        // Applies the current multipliers to the newly found sources.
        SetRoboVolume(robo_voise_multipler);
        SetSoundsVolume(sounds_volume_multipler);
        SetMusicVolume(music_multipler);
    }

    /// <summary>
    /// Keeps only modes taller than 767 pixels. Example: with 1280x720, 1366x768 and 1920x1080
    /// available, the last two become indices 0 and 1, and if the current mode equals 1920x1080,
    /// native_resolution is 1.
    /// </summary>
    void GetResolutions()
    {
        Resolution[] all_res = Screen.resolutions;
        for (int i = 0; i < all_res.Length; i++)
        {
            if (all_res[i].height > 767)
            {
                if (Screen.currentResolution.Equals(all_res[i]))
                {
                    // Count is read before the Add, so it is the index the matching entry is about
                    // to receive.
                    native_resolution = resolutions.Count;
                }
                resolutions.Add(all_res[i]);
            }
        }
        FullResDrop();
    }


    /// <summary>
    /// i is a dropdown index into resolutions, so it must lie within that list.
    /// </summary>
    public void SetResolution(int i)
    {
        ClickSound();
        Screen.SetResolution(resolutions[i].width, resolutions[i].height, fullscreen);
        resolution_index = i;
    }

    /// <summary>
    /// True selects FullScreenWindow (a borderless full-screen window) and false selects Windowed.
    /// </summary>
    public void SetFullScreen(bool b)
    {
        ToggleSound();
        fullscreen = b;
        if (b)
        {
            Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
        }
        else
        {
            Screen.fullScreenMode = FullScreenMode.Windowed;
        }
    }

    /// <summary>
    /// The five effect setters switch one profile model each; SaveSettings reads these flags back
    /// from the toggles, not from the models.
    /// </summary>
    public void SetAntiA(bool b)
    {
        ToggleSound();
        aa_model.enabled = b;
    }

    public void SetAO(bool b)
    {
        ToggleSound();
        ao_model.enabled = b;
    }

    public void SetMB(bool b)
    {
        ToggleSound();
        mb_model.enabled = b;
    }

    public void SetBloom(bool b)
    {
        ToggleSound();
        bloom_model.enabled = b;
    }

    public void SetCG(bool b)
    {
        ToggleSound();
        cg_model.enabled = b;
    }

    /// <summary>
    /// Each source is scaled from its recorded start volume, so repeated slider moves do not
    /// compound. Example: start 0.6 at slider 0.5 gives 0.3, and returning the slider to 1 restores
    /// 0.6.
    /// </summary>
    public void SetSoundsVolume(float v)
    {
        sounds_volume_multipler = v;
        for (int i = 0; i < sounds_audios.Count; i++)
        {
            sounds_audios[i].volume = sounds_start_volumes[i] * sounds_volume_multipler;
        }
    }

    /// <summary>
    /// The base volume is fixed at 1, so the slider value becomes the music volume itself.
    /// </summary>
    public void SetMusicVolume (float v)
    {
        music_multipler = v;
        if (music_audio != null)
        {
            music_audio.volume = 1 * music_multipler;
        }
    }

    public void SetRoboVolume (float v)
    {
        robo_voise_multipler = v;
        if (robo_audio != null)
        {
            robo_audio.volume = 1 * robo_voise_multipler;
        }
    }

    /// <summary>
    /// Sends the click to whichever scene script exists. It stays silent while can_sound is false
    /// and before any scene load has found those scripts.
    /// </summary>
    void ClickSound()
    {
        if (can_sound)
        {
            if (story_level_script != null)
            {
                story_level_script.ClickSound();
            }
            if (main_menu_script != null)
            {
                main_menu_script.ClickSound();
            }
        }
    }

    void ToggleSound()
    {
        if (can_sound)
        {
            if (story_level_script != null)
            {
                story_level_script.ToggleSound();
            }
            if (main_menu_script != null)
            {
                main_menu_script.ToggleSound();
            }
        }
    }

    /// <summary>
    /// Falls back to defaults when the file is missing, when JsonUtility rejects the text with an
    /// ArgumentException, or when the result is null. Other exceptions from reading the file are
    /// not caught.
    /// </summary>
    void LoadSettings()
    {
        SettingsSave ss = new SettingsSave();
        if (File.Exists(file_name))
        {
            try
            {
                ss = JsonUtility.FromJson<SettingsSave>(File.ReadAllText(file_name));
            }
            catch (System.ArgumentException)
            {
                ss = new SettingsSave();
            }
            if (ss == null)
            {
                ss = new SettingsSave();
            }
        }
        SetSettingsData(ss);
    }

    /// <summary>
    /// Builds a fresh save from the live fields and overwrites the whole file; the graphics flags
    /// come from the toggles.
    /// </summary>
    void SaveSettings()
    {
        SettingsSave s = new SettingsSave();
        s.sounds_volume = sounds_volume_multipler;
        s.music_volume = music_multipler;
        s.robo_volume = robo_voise_multipler;
        s.anti_a = anti_a_toggle.isOn;
        s.ao = ao_toggle.isOn;
        s.mb = mb_toggle.isOn;
        s.bloom = bloom_toggle.isOn;
        s.cg = cg_toggle.isOn;
        s.res_index = resolution_index;
        s.full_screen_mode = fullscreen;
        s.cam_move_sensetivity = camera_sensetivity;
        s.cam_zoom_speed = zoom_sensetivity;
        s.camera_move_index = cam_move_index;
        s.ball_move_index = ball_move_index;
        s.catch_joy_button = catch_joy_button;
        s.magnet_joy_button = magnet_joy_button;
        s.bb = bb;
        

        File.WriteAllText(file_name, JsonUtility.ToJson(s));
    }

}
/// <summary>
/// Written and read by JsonUtility; the initial values are the defaults used when there is no
/// usable file, and res_index -1 stands for the native resolution.
/// </summary>
[System.Serializable]
public class SettingsSave
{
    public bool anti_a = false;
    public bool ao = false;
    public bool mb = false;
    public bool bloom = false;
    public bool cg = false;
    public float sounds_volume = 1;
    public float music_volume = 1;
    public float robo_volume = 1;
    public bool full_screen_mode = true;
    public int res_index = -1;
    public float cam_move_sensetivity = 4;
    public float cam_zoom_speed = 3;
    public int camera_move_index = 1;
    public int ball_move_index = 3;
    public int catch_joy_button = 1;
    public int magnet_joy_button = 2;
    public BallControllButtons bb = new BallControllButtons();

}
/// <summary>
/// Two keys per action: each _pb key is shown on the action's pos button, and each _ab key on its
/// alt button.
/// </summary>
[System.Serializable]
public class BallControllButtons
{
    public KeyCode fwd_pb = KeyCode.W;
    public KeyCode fwd_ab = KeyCode.UpArrow;
    public KeyCode back_pb = KeyCode.S;
    public KeyCode back_ab = KeyCode.DownArrow;
    public KeyCode left_pb = KeyCode.A;
    public KeyCode left_ab = KeyCode.LeftArrow;
    public KeyCode right_pb = KeyCode.D;
    public KeyCode right_ab = KeyCode.RightArrow;
    public KeyCode catch_pb = KeyCode.Space;
    public KeyCode catch_ab = KeyCode.E;
    public KeyCode magnet_pb = KeyCode.M;
    public KeyCode magnet_ab = KeyCode.N;
}
