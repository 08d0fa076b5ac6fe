/*
 * One-way platform. Its collider is a trigger, which the goat passes through, except while the
 * goat moves downward with its feet above the platform. Solidity has a 10-unit dead band. A random
 * clip plays when the player collides. CanDispose keeps the platform alive while a one-shot clip
 * is playing.
 */
using UnityEngine;

public class Platform : MonoBehaviour, ICanDispose {
	GameObject goatGameObject;
	Goat goat;
	BoxCollider boxCollider;
	/// <summary>
	/// isTriggerHelper mirrors boxCollider.isTrigger so the collider is only written when the state
	/// actually changes.
	/// </summary>
	bool isSolid = false, isTriggerHelper;
	float halfGoatHeight;
	public AudioClip[] fx_sound;

	void Start () {
		goatGameObject = GameObject.Find("Goat");
		goat = goatGameObject.GetComponent<Goat>();
		boxCollider = GetComponent<BoxCollider>();
		isTriggerHelper = boxCollider.isTrigger;
		halfGoatHeight = goatGameObject.GetComponent<BoxCollider>().size.y/2;
	}

	void Update () {
		// The platform becomes solid when its y is below the goat's bottom edge and non-solid when
		// more than 10 above it. In between, the previous value is kept.
		if (boxCollider.transform.position.y < goatGameObject.transform.position.y-halfGoatHeight) {
			isSolid = true;
		} else if (boxCollider.transform.position.y > goatGameObject.transform.position.y-halfGoatHeight+10) {
			isSolid = false;
		}
		
		if (goat.ySpeed < 0 && isSolid) {
			if (isTriggerHelper) {
				boxCollider.isTrigger = false;
				isTriggerHelper = false;	
			}
		} else if (!isTriggerHelper){
			boxCollider.isTrigger = true;
			isTriggerHelper = true;
		}
	}
	
	void OnCollisionEnter(Collision collision) {
		if (collision.gameObject.tag == "Player") {
			if (fx_sound.Length > 0) {
				audio.clip = fx_sound[UnityEngine.Random.Range(0, fx_sound.Length)];
				audio.Play();	
			}
		}
	}
	
	/// <summary>
	/// Blocks disposal only while a non-looping clip is playing.
	/// </summary>
	public bool CanDispose() {
		if (audio != null) {
			if (audio.isPlaying && !audio.loop) {
				return false;
			} else {
				return true;	
			}
		} else {
			return true;
		}
	}
}
