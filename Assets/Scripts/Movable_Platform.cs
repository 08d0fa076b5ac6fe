/*
 * Platform version of MovableEntity that adds sound: a one-shot click on each horizontal direction
 * change, and a looping movement clip whenever nothing else is playing. Move repeats the base
 * bounce logic with the audio step added, so changes to the base rules must be copied here.
 */
using UnityEngine;

public class Movable_Platform : MovableEntity {
	public AudioClip fx_back;
	public AudioClip fx_foward;
	public AudioClip fx_click;
	
	/// <summary>
	/// Replaces the clip with a non-looping click. Once it ends, Move sees audio stopped and
	/// restarts the looping fx_foward.
	/// </summary>
	protected override void ChangeDirection() {
		audio.clip = fx_click;
		audio.loop = false;
		audio.Play();
		base.ChangeDirection();
	}
	
	protected override void Move() {
		float dt = Time.deltaTime;
		if (dt > Constants.LimitDeltaTime) {
			return;
		}
		if ((sideType == SideType.Left) || (sideType == SideType.Right)) {

			if (!audio.isPlaying) {
				audio.clip = fx_foward;
				audio.loop = true;
				audio.Play();
			}
			
			if (transform.position.x < -width / 2 && speed < 0) {
				this.speed = this.speed * -1;
				ChangeDirection();
			}
			
			if (transform.position.x > width / 2 && speed > 0) {
				this.speed = this.speed * -1;
				ChangeDirection();
			}
			
			transform.Translate(new Vector3(speed * dt, 0, 0));
		} else if ((sideType == SideType.Up) || (sideType == SideType.Down)) {

			if (!audio.isPlaying) {
				audio.clip = fx_foward;
				audio.loop = true;
				audio.Play();
			}
			
			if (transform.position.y < maxDown && speed < 0) {
				this.speed = this.speed * -1;
			}
			
			if (transform.position.y > maxUp && speed > 0) {
				this.speed = this.speed * -1;
			}
			
			transform.Translate(new Vector3(0, speed*dt, 0));
		}
	}
}
