/*
 * Rocket pickup that carries the goat upward. On player contact, if the goat allows it, the rocket
 * attaches, switches to its fly animation, disables its collider and flags an exploding box for
 * the next Update. While flying it accelerates upward, steering x through AccelerometerController.
 * After climbing Height it detaches the goat with the current speed, then keeps flying alone.
 * Reset restores it for reuse.
 */
using UnityEngine;
using System;

public class Rocket : MonoBehaviour, ICanDispose {
	public float height = 500f;
	public float rocketSpeed = 160;
	public float rocketAcceleration = 30;
	public string boxName;
	
	/// <summary>
	/// eagleHeightDone accumulates the height climbed while the goat is attached.
	/// </summary>
	float y, x, eagleHeightDone, ySpeed;
	bool canAttach = true;
	Goat goat;
	bool doFly = false;
	PackedSprite sprite;
	AccelerometerController controller;
	BoxCollider myBoxCollider;
	
	public AudioClip fx_flying;
	
	public LevelLoader levelLoader;
	
	bool doExplosion = false;

	float heightDelta;

	public void Reset() {
		ySpeed = 0;
		if (sprite != null) {
			sprite.PlayAnim("static");
		}
		canAttach = true;
		doFly = false;
		eagleHeightDone = 0;
		// Restores a positive x scale, undoing the facing flip applied on attach.
		transform.localScale = new Vector3(Math.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
		if (goat == null) {
			goat = GameObject.Find("Goat").GetComponent<Goat>();
		}
		x = transform.position.x;
		myBoxCollider = GetComponent<BoxCollider>();
		myBoxCollider.enabled = true;
	}
	
	/// <summary>
	/// Disposable while idle or after releasing the goat, never while carrying it.
	/// </summary>
	public bool CanDispose() {
		return (!doFly || goat == null);
	}
	
	void Start () {
		GameObject levelLoaderObject = GameObject.Find("LevelLoader");
		if (levelLoaderObject != null) {
			levelLoader = levelLoaderObject.GetComponent<LevelLoader>();
		}
		sprite = GetComponent<PackedSprite>();
		controller = GetComponent<AccelerometerController>();
		if (goat == null) {
			goat = GameObject.Find("Goat").GetComponent<Goat>();
		}
	}
	
	void Update () {
		// The spawn is deferred from the trigger callback through a flag. The box and each child
		// are activated, and Explode receives the goat's facing sign and vertical speed.
		if (doExplosion) {
			doExplosion = false;
			if (levelLoader != null) {
				int sign = Math.Sign(goat.transform.localScale.x);
				GameObject explodedBox = levelLoader.Create(boxName);
				explodedBox.active = true;
				explodedBox.transform.position = transform.position;
				for (int k = 0;k<explodedBox.transform.GetChildCount(); k++) {
					GameObject b = explodedBox.transform.GetChild(k).gameObject;
					b.active = true;
				}
				explodedBox.GetComponent<BoxExplode>().Explode(sign, goat.ySpeed);
			}
		}
		if (doFly) {
			// A zero ySpeed marks the first flight frame, which starts at rocketSpeed.
			if (ySpeed == 0) {
				ySpeed = rocketSpeed;
			}
			float dt = Time.deltaTime;
			if (dt > Constants.LimitDeltaTime) {
				return;
			}
			ySpeed = ySpeed + rocketAcceleration * dt;
			if (goat != null) {
				eagleHeightDone = eagleHeightDone + ySpeed * dt;
				// x is steered only while the goat is attached; afterwards the rocket keeps its
				// last x.
				x = controller.getXPosition(gameObject, x);
			}
			y = transform.position.y + ySpeed * dt;
			transform.position = new Vector3(x, y, 0);
		}
		if (goat != null) {
			// Example: if the rocket sat 20 above the goat when attached, and height is 500, the
			// goat is released after 520 of climb counted from the goat's y.
			if (eagleHeightDone >= Height) {
				goat.DoRocketDetach(transform.position, ySpeed);
				goat = null;
			}
		}
	}
	
	float Height {
		get {
			return height + heightDelta;
		}
	}
	
	public void OnTriggerEnter(Collider collider) {
		GameObject collided = collider.gameObject;
		if (collided.tag == "Player") {
			if (canAttach && goat.CanAttach && !goat.isAttached) {
				audio.clip = fx_flying;
				audio.Play();
				controller.posX = transform.position.x;
				// Measured before the rocket snaps down to the goat's y, so the climb still ends
				// height above the rocket's original spot.
				heightDelta = transform.position.y - goat.transform.position.y;
				Debug.Log(heightDelta);
				Debug.Log(height);
				transform.position = new Vector3(transform.position.x, goat.transform.position.y, transform.position.z);
				goat.DoRocketAttach(this.gameObject);
				canAttach = false;
				// Flips the rocket to face the way the goat faces.
				transform.localScale = new Vector3(Math.Sign(goat.transform.localScale.x)*transform.localScale.x, transform.localScale.y, transform.localScale.z);
				sprite.PlayAnim("fly");
				doFly = true;
				myBoxCollider.enabled = false;
				doExplosion = true;
			}
		}
	}
}
