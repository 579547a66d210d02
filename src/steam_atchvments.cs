/*
 * Tracks collectible progress in a local binary file and unlocks Steam achievements through
 * Steamworks, showing an icon, a sound and an animation for each unlock. The object persists
 * across scenes and runs Steam callbacks every frame. Progress is loaded on the first scene load,
 * and on each story_level load the cats already collected are removed. Gameplay calls the Set…
 * methods with an obj_id, and progress is written only when the application quits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.SceneManagement;

public class steam_atchvments : MonoBehaviour {
    AtchivmentsData atch;
    AudioSource aud;
    Animation anim;
    UnityEngine.UI.Image ico;
    public Sprite[] icos_images;
    public AudioClip cat_sound;

    void Awake () {
        DontDestroyOnLoad(gameObject);
        Steamworks.SteamAPI.Init();
        SceneManager.sceneLoaded += LevelLoaded;
        aud = GetComponent<AudioSource>();
        anim = GetComponentInChildren<Animation>();
        ico = transform.Find("panel/Image/ico").GetComponent<UnityEngine.UI.Image>();
	}

    void Update () {
        // Steamworks delivers its callbacks only when RunCallbacks is called, so it runs once per
        // frame.
        Steamworks.SteamAPI.RunCallbacks();
    }

    /// <summary>
    /// The cat coroutine may start before atch is loaded, but it waits two seconds and the load
    /// below finishes within this call, so atch is set before LoadCats runs.
    /// </summary>
    void LevelLoaded(Scene s, LoadSceneMode m)
    {
        if (s.name == "story_level")
        {
            StartCoroutine(LoadCatsData());
        }
        if (atch == null)
        {
            LoadAtchivData();
        }
    }

    IEnumerator LoadCatsData()
    {
        yield return new WaitForSeconds(2);
        LoadCats();
    }

    /// <summary>
    /// i indexes icos_images: barrels 0, boxes 1, spheres 2, cats 3, workshop 4.
    /// </summary>
    void UnlockAtchiment(int i)
    {
        ico.sprite = icos_images[i];
        aud.Play();
        anim.Play();
    }
	
    /// <summary>
    /// Counts distinct ids up to 20 and ignores repeats. The achievement fires only on the add that
    /// reaches exactly 20, and later calls stop at the first check; boxes, spheres and cats follow
    /// the same rule.
    /// </summary>
    public void SetBarel (obj_id ob)
    {
        if (atch.barrels.Count < 20)
        {
            if (!atch.barrels.Contains(ob.id))
            {
                atch.barrels.Add(ob.id);
                if (atch.barrels.Count == 20)
                {
                    Steamworks.SteamUserStats.SetAchievement("barrels");
                    UnlockAtchiment(0);
                }
            }
        }
    }

    public void SetBox(obj_id ob)
    {
        if (atch.boxes.Count < 20)
        {
            if (!atch.boxes.Contains(ob.id))
            {
                atch.boxes.Add(ob.id);
                if (atch.boxes.Count == 20)
                {
                    Steamworks.SteamUserStats.SetAchievement("boxes");
                    UnlockAtchiment(1);
                }
            }
        }
    }

    public void SetSpheres(obj_id ob)
    {
        if (atch.spheres.Count < 20)
        {
            if (!atch.spheres.Contains(ob.id))
            {
                atch.spheres.Add(ob.id);
                if (atch.spheres.Count == 20)
                {
                    Steamworks.SteamUserStats.SetAchievement("Spheres");
                    UnlockAtchiment(2);
                }
            }
        }
    }

    public void SetLevelToWorkshop()
    {
        if (!atch.workshop)
        {
            atch.workshop = true;
            Steamworks.SteamUserStats.SetAchievement("workshop");
            UnlockAtchiment(4);
        }
    }

    public void SetCat(obj_id ob)
    {
        if (atch.cats.Count < 20)
        {
            if (!atch.cats.Contains(ob.id))
            {
                atch.cats.Add(ob.id);
                // A sound plays for every new cat, not only at the twentieth.
                aud.PlayOneShot(cat_sound);
                if (atch.cats.Count == 20)
                {
                    Steamworks.SteamUserStats.SetAchievement("cats");
                    UnlockAtchiment(3);
                }
            }
        }
    }

    /// <summary>
    /// A missing file or a SerializationException gives fresh, empty progress.
    /// </summary>
    void LoadAtchivData()
    {
        if (File.Exists(Application.persistentDataPath + "/atch.dat"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + "/atch.dat", FileMode.Open);
            try
            {
                atch = (AtchivmentsData)bf.Deserialize(file);
            }
            catch (System.ArgumentNullException)
            {
            }
            catch (System.Runtime.Serialization.SerializationException)
            {
                atch = new AtchivmentsData();
            }
            file.Close();
        }
        else
        {
            atch = new AtchivmentsData();
        }
    }

    /// <summary>
    /// Destroys every scene object whose id is among the collected cats, comparing each obj_id with
    /// each stored id.
    /// </summary>
    public void LoadCats()
    {
        obj_id[] ids = FindObjectsOfType<obj_id>();

        for (int i = 0; i < ids.Length; i++)
        {
            for (int j = 0; j < atch.cats.Count; j++)
            {
                if (ids[i].id == atch.cats[j])
                {
                    Destroy(ids[i].gameObject);
                }
            }
        }
    }

    void OnApplicationQuit ()
    {
        SaveAtchivData();
    }

    /// <summary>
    /// Creates or overwrites the file with the whole progress object.
    /// </summary>
    void SaveAtchivData()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + "/atch.dat");
        bf.Serialize(file, atch);
        file.Close();
    }
}
