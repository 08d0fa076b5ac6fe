/*
 * Loads the named scene when any collider enters this trigger.
 */
using UnityEngine;

public class RestartLevel : MonoBehaviour {
	
	public string level;
	
	void Start () {	
	}

	void Update () {
	}
	
	void OnTriggerEnter(Collider collider) {
		Application.LoadLevel(level);
	}
}
