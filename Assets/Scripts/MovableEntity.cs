/*
 * Moves an object back and forth, either horizontally across the visible screen width or
 * vertically within a band around its start position. It reverses speed at the limits each frame.
 * Start and Reset record the start position and the vertical limits, then PlayAnim sets the sign
 * of speed from sideType, measures the horizontal range and picks a sprite animation. Update calls
 * the overridable Move, and ChangeDirection is the hook run each time the horizontal direction
 * flips. PositionInFuture predicts a horizontal position, reflecting off the screen edge.
 */
using UnityEngine;
using System;

public class MovableEntity : MonoBehaviour {
	public SideType sideType;
	public bool doHorizontalFlip;
	
	protected float maxUp;
	protected float maxDown;
	protected float width;
	
	PackedSprite sprite;
	
	public float speed = 50;
	
	[HideInInspector]
	public float startX;
	
	[HideInInspector]
	public float startY;

	public float paceUp = 30;
	
	public float paceDown = 30;

	/// <summary>
	/// Recomputes the limits from the current position so a reused object paces around its new
	/// place. PlayAnim runs only after Start has fetched the sprite, because PlayAnim dereferences
	/// it.
	/// </summary>
	public void Reset() {
		startX = transform.position.x;
		startY = transform.position.y;
		maxUp = transform.position.y + paceUp;
		maxDown = transform.position.y - paceDown;
		if (sprite != null) {
			PlayAnim();
		}
	}
	
	
	
	
	void Start () {
		startX = transform.position.x;		
		startY = transform.position.y;		
		maxUp = transform.position.y + paceUp;
		maxDown = transform.position.y - paceDown;
		sprite = GetComponent<PackedSprite>();
		PlayAnim();
	}
	
	/// <summary>
	/// Keeps the magnitude of speed and sets its sign from sideType: Left and Down are negative,
	/// Right and Up positive. Horizontal types also measure width here, since Move and
	/// PositionInFuture bounce against ±width/2.
	/// </summary>
	void PlayAnim() {
		switch (sideType) {
		case SideType.Left:
			speed = Math.Abs(speed) * -1;
			setScreenWidth();
			ChangeDirection();
			sprite.PlayAnim("horizontal");
			break;
		case SideType.Right:
			speed = Math.Abs(speed);
			setScreenWidth();
			ChangeDirection();
			sprite.PlayAnim("horizontal");
			break;
		case SideType.Down:
			speed = Math.Abs(speed) * -1;
			sprite.PlayAnim("vertical");
			break;
		case SideType.Up:
			speed = Math.Abs(speed);
			sprite.PlayAnim("vertical");
			break;
		}
	}
	
    /// <summary>
    /// Horizontal movers only; vertical ones get Vector3.zero. Example with width 300, x 100, speed
    /// 50, time 2: distance is 100 and distanceToLimit is 150−100 = 50, which is not greater than
    /// 100. The result x is then 1·(150−(100−50)) = 100, with y raised by 1.
    /// </summary>
    public Vector3 PositionInFuture(float time) {
		if ((sideType == SideType.Left) || (sideType == SideType.Right)) {
			float distance = Math.Abs(speed) * time;
			float distanceToLimit;
			if (speed < 0) {
				distanceToLimit = width/2 + transform.position.x;
			}
			else {
				distanceToLimit = width/2 - transform.position.x;
			};
			if (distanceToLimit > distance) {
				return new Vector3(distance * Math.Sign(speed) + transform.position.x, transform.position.y + 1, 0);
			}
			else {
				// The overshoot past the edge is mirrored back from that edge.
				return new Vector3(Math.Sign(speed) * (width/2 - (distance - distanceToLimit)), transform.position.y+1, 0);
			}
		}
		else {
			return Vector3.zero;
		} 
	}

	
	/// <summary>
	/// Needs the sprite, so it can only run after Start. Subtracting one and a half sprite widths
	/// makes the entity turn before it leaves the screen.
	/// </summary>
	void setScreenWidth()
	{
		Vector3 minPointScreen = Camera.mainCamera.ScreenToWorldPoint(new Vector3(0, 0, 0));
		Vector3 maxPointScreen = Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
		Vector3 ScreenSize = maxPointScreen - minPointScreen;
		width = ScreenSize.x - sprite.width * 1.5f;
	}

	/// <summary>
	/// Sets the x scale to exactly ±1, matching the sign of speed, which replaces any other x scale
	/// magnitude.
	/// </summary>
	protected virtual void ChangeDirection() {
		if (doHorizontalFlip) {
			transform.localScale = new Vector3(Math.Sign(speed), transform.localScale.y, transform.localScale.z);
		}
	}
	
	void Update () {
		Move();
	}
	
	/// <summary>
	/// Frames longer than Constants.LimitDeltaTime are skipped, so a stall does not jump the object
	/// far past a limit. It reverses only when it is beyond a limit and still heading outward, so
	/// an object left outside is not flipped again each frame.
	/// </summary>
	protected virtual void Move() {
		float dt = Time.deltaTime;
		if (dt > Constants.LimitDeltaTime) {
			return;
		}
		if ((sideType == SideType.Left) || (sideType == SideType.Right)) {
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
			// Vertical reversals do not call ChangeDirection, so there is no flip and no subclass
			// hook.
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
