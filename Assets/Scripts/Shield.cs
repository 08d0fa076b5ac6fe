/*
 * Shows and times the goat's shield. StartCountDown starts looping fx_on and sets the duration and
 * blink limits. Update measures elapsed time from startTime, which only Reset sets. It blinks by
 * moving z between 0 and −1000, first slowly and then fast. At targetTime it plays fx_off, hides
 * the shield and calls Goat.DisableShield.
 */
using UnityEngine;

public class Shield : MonoBehaviour {
	float startTime;
	float targetTime;
	bool startCountdown = false;
	GameObject goat;
	float seconds;
	
	bool show = false;
	public float rateToBlinkSlowly = 0.3f;
	public float rateToBlinkFast = 0.1f;
	float nextBlink;
	
	float limitToBlinkSlowly;
	float limitToBlinkFast;
	
	public AudioClip fx_on;
	public AudioClip fx_off;
	
	void Start () {
	}
	
	public void Reset() {
		if (goat == null) {
			goat = GameObject.Find("Goat");
		}
		startTime = Time.time;
		// These limits come from the goat's shieldTime, but a later StartCountDown replaces them
		// with half and 0.8 of its own time.
		limitToBlinkSlowly = goat.GetComponent<Goat>().shieldTime * 0.3f;
		limitToBlinkFast = goat.GetComponent<Goat>().shieldTime * 0.8f;
		// Sets z back to 0, making the shield visible.
		transform.position = new Vector3(transform.position.x, transform.position.y, 0);
	}
	
	void Update () {
		if (startCountdown) {
			
			seconds = Time.time - startTime;
			
			// Example with targetTime 10: steady until 5 s, toggling every 0.3 s until 8 s, then
			// every 0.1 s until 10 s.
			if (seconds > limitToBlinkSlowly && seconds < limitToBlinkFast) {
				if (Time.time > nextBlink) {
					show = !show;
					// Hidden by moving z to −1000 rather than by deactivating the object.
					transform.position = new Vector3(transform.position.x, transform.position.y, show?0:-1000);
					nextBlink = Time.time + rateToBlinkSlowly;
				}
			} else if (seconds > limitToBlinkFast) {
				if (Time.time > nextBlink) {
					show = !show;
					transform.position = new Vector3(transform.position.x, transform.position.y, show?0:-1000);
					nextBlink = Time.time + rateToBlinkFast;
				}
			}
			
			if (seconds >= targetTime) {
				audio.clip = fx_off;
				audio.loop = false;
				audio.Play();
				transform.position = new Vector3(transform.position.x, transform.position.y, -1000);
				startCountdown = false;
				goat.GetComponent<Goat>().DisableShield();
			}
		}
	}
	
	public void StartCountDown(float time) {
		audio.clip = fx_on;
		audio.loop = true;
		audio.Play();
		this.targetTime = time;
		this.startCountdown = true;
		limitToBlinkSlowly = targetTime / 2;
		limitToBlinkFast = targetTime * 0.8f;
	}
}
