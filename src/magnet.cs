using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pulls "metal" rigidbodies in its trigger toward its centre while on.
/// </summary>
public class magnet : MonoBehaviour {
  public List<Rigidbody> metals = new List<Rigidbody>();
  public float force = 10f;
  bool is_on;
  Vector3 rel_dir;
  // Use this for initialization
  void Awake() {
  }
  void On() {
    is_on = true;
  }

  void Off() {
    is_on = false;
  }
  void FixedUpdate() {
    if (is_on) {
      // A body destroyed inside the trigger never sends an exit.
      metals.RemoveAll(m => m == null);
      for (int i = 0; i < metals.Count; i++) {
        rel_dir = transform.position - metals[i].transform.position;
        // Force is added each physics step; it does not fall off with distance.
        metals[i].AddForce(rel_dir.normalized * force);
      }
    }
  }

  void OnTriggerEnter(Collider other) {
    if (other.CompareTag("metal")) {
      // Duplicates are not checked here, so one body with two trigger colliders is pulled twice.
      metals.Add(other.GetComponent<Rigidbody>());
    }
  }

  void OnTriggerExit(Collider other) {
    if (other.CompareTag("metal")) {
        if(metals.Contains(other.GetComponent<Rigidbody>()))
      metals.Remove(other.GetComponent<Rigidbody>());
    }
  }
}
