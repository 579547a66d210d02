/*
 * Checkpoint trigger: on player entry it lights its hologram, plays its sound and sends the
 * hologram position through SetNewCheckPintPos. It then hides every other checkpoint's hologram,
 * so only one stays lit.
 */
using UnityEngine;

public class check_point_trigger : MonoBehaviour {
	GameObject main_gui, hologram;
    AudioSource aud;
	// Use this for initialization
	void Awake () {
        aud = GetComponent<AudioSource>();
        hologram = transform.Find ("hologram").gameObject;
		hologram.SetActive (false);
		main_gui = GameObject.FindGameObjectWithTag ("GUI");
	}

	public void SetActiveHologram (bool e) {
		hologram.SetActive (e);
	}
	void OnTriggerEnter (Collider other) {
	
		if (other.tag == "Player") {
			SetActiveHologram (true);
            aud.Play();
			main_gui.SendMessage ("SetNewCheckPintPos", hologram.transform.position,SendMessageOptions.DontRequireReceiver);
			// FindObjectsOfType returns active objects only, so inactive checkpoints keep their
			// hologram state.
			check_point_trigger[] points = FindObjectsOfType<check_point_trigger> ();
			for (int i = 0; i < points.Length; i++) {
				if ( points [i] != this) {
					points [i].SetActiveHologram (false);
				}
			}
		}

	}

	public void ResetCheckpoint () {
		SetActiveHologram (false);
	}
}
