/*
 * A screen-space button that tracks a conveyor's world position and shows an arrow for its
 * direction. Pressing it asks the GUI object to change that conveyor. Update does nothing until
 * Init stores the canvas rect and finds the arrows, and the button removes itself once the
 * conveyor is gone.
 */
using UnityEngine;

public class change_conveyor_dir : MonoBehaviour {
	public conveyor target;
	public GameObject main_gui;
	bool init;
	private RectTransform screen_rect, self_rect;

	Vector2 screen_point, point_in_rect;

	GameObject left_arrow, right_arrow;
	void Awake () {
		main_gui = GameObject.FindGameObjectWithTag ("GUI");

	}
	
	public void Init (RectTransform sr) {
		screen_rect = sr;
		self_rect = GetComponent<RectTransform> ();
		init = true;
		target.GetMyButton (gameObject);
		left_arrow = transform.Find ("left").gameObject;
		right_arrow = transform.Find ("right").gameObject;
		GetDirection ();

	}
	void GetDirection () {
		left_arrow.SetActive (false);
		right_arrow.SetActive (false);
		// A negative direction shows the right arrow; zero or positive shows the left.
		if (target.direction < 0) {
			right_arrow.SetActive (true);
		}
		else {
			left_arrow.SetActive (true);
		}
	}
	void Update () {
		if (init) {
			
			if (target == null) {
				Destroy (gameObject);
			}
			else {
				screen_point = Camera.main.WorldToScreenPoint (target.transform.position);
				// The null camera treats screen_rect as an overlay canvas.
				RectTransformUtility.ScreenPointToLocalPointInRectangle (screen_rect, screen_point, null, out point_in_rect);
				self_rect.anchoredPosition = point_in_rect;
			}
		}
	}
	void OnDestroy () {
		// self_rect is on this same GameObject.
		Destroy (self_rect.gameObject);
	}
	public void EditThisButton () {
		main_gui.SendMessage ("ChangeConveyorDirection", target,SendMessageOptions.DontRequireReceiver);
	}
}
