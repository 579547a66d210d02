/*
 * Turns a collectible cat on or off as a whole. SaveStartPos arms pickup and disables box
 * colliders. A player touch while armed reports its obj_id to steam_atchvments and hides the cat.
 * GoToStartPos disarms and shows everything again.
 */
using UnityEngine;

public class cat : MonoBehaviour {
	bool game_start;
	private Collider[] colls;
	private Animation anim;
	private MeshRenderer[] mr ;
	// Use this for initialization
	void Awake () {
		colls = GetComponentsInChildren<Collider>();
		anim = GetComponent<Animation>();
		mr = GetComponentsInChildren<MeshRenderer>();
	}
	
	void SaveStartPos () {
		for (int i = 0; i < colls.Length; i ++) {
			// Exact type match, so other collider types, such as a trigger, stay enabled and can
			// still fire OnTriggerEnter.
			if (colls[i].GetType () == typeof (BoxCollider)) {
				colls[i].enabled = false;
			}
		}
		game_start = true;
	}
	
	void GoToStartPos () {
		game_start = false;

		ActivateCat (true);
	}
	void ActivateCat (bool e) {
		
		for (int i = 0; i < colls.Length; i ++) {
			colls [i].enabled = e;
		}

		anim.enabled = e;
		
		for (int i = 0; i < mr.Length; i ++) {
			mr [i].enabled = e;
		}
	}
	
	void OnTriggerEnter (Collider other) {
		// Touches before SaveStartPos or after GoToStartPos are ignored.
		if (game_start && other.tag == "Player") {
			steam_atchvments steam_atch = FindObjectOfType<steam_atchvments> ();
			if (steam_atch != null) {
				steam_atch.SetCat (gameObject.GetComponent<obj_id>());
			}
			ActivateCat (false);
		}
	}
}
