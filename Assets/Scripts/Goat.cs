/*
 * Drives the player goat each frame, from resting on the ground at start through bouncing,
 * dashing, riding and dying. For the first 50 frames Update only pins the goat in place. After
 * that, the goat either falls under gravity while the accelerometer steers it sideways, sits still
 * while riding a rocket or eagle that moves it, or flies in a straight line toward a locked
 * target. Other scripts offer dash targets through SetNextLockTarget. They also call
 * DoRocketAttach and DoRocketDetach, the shield methods and Die. A platform hit sets the upward
 * speed so the goat peaks a fixed height above the platform's top.
 */
using System;
using UnityEngine;

/// <summary>
/// Hold all data about Goat on Level
/// </summary>
public class Goat : MonoBehaviour
{
	/// <summary>
	/// Is dead?
	/// </summary>
	private Boolean dead = false;
	
	/// <summary>
	/// Object that watch the Accelerometer input to move the Goat
	/// </summary>
	private AccelerometerController controller;
	
	/// <summary>
	/// Sprite of the Goat
	/// </summary>
	private PackedSprite sprite;
	
	/// <summary>
	/// GUIText that show the informations about the Goat position
	/// </summary>
	private GUIText posData;		
	
	/// <summary>
	/// X goat position
	/// </summary>
	private float posX;
		
	/// <summary>
	/// Speed factor
	/// </summary>
	private float factor;
	
	/// <summary>
	/// Y goat position
	/// </summary>
	private float y;
	
	/// <summary>
	/// The y speed.
	/// </summary>
	[HideInInspector]
	public float ySpeed;
		
	/// <summary>
	/// Next target that can be Auto-Locked
	/// </summary>
	/// <returns>GameObject of the next lock target</returns>
	public GameObject NextLockTarget {get;private set;}
	/// <summary>
	/// Set to Single.MaxValue at start and after each dash hit, so the next offered target is
	/// accepted whatever its distance.
	/// </summary>
	public float NextLockTargetDistance {get;private set;}
	
	/// <summary>
	/// The shield prefab.
	/// </summary>
	public GameObject shieldPrefab;
	
	/// <summary>
	/// The current shield.
	/// </summary>
	private GameObject goatShield;
	private PackedSprite goatShieldSprite;
	private Shield goatShieldCode;
	
	/// <summary>
	/// The shield TIME.
	/// </summary>
	public float shieldTime;
	
	/// <summary>
	/// Indicate if has a shield activated
	/// </summary>
	private bool isShield = false;
	public bool isAttached = false;
	/// <summary>
	/// Chooses the Update branch. Default moves the goat by gravity and tilt, Rocket moves nothing
	/// itself, and Dash moves along dashVector.
	/// </summary>
	private GoatActionType goatActionType;
	private BoxCollider myCollider;
	/// <summary>
	/// Set while riding and cleared in Default once the goat starts falling.
	/// </summary>
	private bool haveKillPower = false;
	private SpriteManager spriteManager;
	/// <summary>
	/// Frames counted before play begins; Update returns early until it reaches 50.
	/// </summary>
	private	int waitToStart;
	private GameObject lockedTarget;
	private Vector3 dashVector;
	private LevelLoader levelLoader;
	
	public AudioClip[] fx_expressions;
	public AudioClip[] fx_shep_audio;
	
	public AudioClip fx_die;
	public AudioClip[] fx_dash;
	public AudioClip[] fx_dash_hit;
	
	private System.Random rnd = new System.Random();
	
	/// <summary>
	/// Index into fx_shep_audio. It reaches 12 and then resets to 0, so the array needs at least 12
	/// clips.
	/// </summary>
	private Int32 current_shep = 0;
	
	private GameObject lastPlatform = null;
	
	/// <summary>
	/// Frames left after a dash hit during which WillKillEnemies stays true. Update counts it down
	/// before any early return except the deltaTime skip.
	/// </summary>
	private Int32 endDashNextUpdate = 0;
	
	public bool IsDead {
		get;
		private set;
	}
	
	public bool isDash {
		get;
		set;
	}
	
	/// <summary>
	/// Accepts a closer target, or the same target again even if it is now farther, so its distance
	/// stays current. Example: A is held at 50. B offered at 60 is rejected. A offered at 70
	/// becomes 70.
	/// </summary>
	public void SetNextLockTarget(GameObject nextLockTarget, float nextLockTargetDistance)
	{
		if(nextLockTargetDistance < NextLockTargetDistance || NextLockTarget == nextLockTarget)
		{
			NextLockTarget = nextLockTarget;
			NextLockTargetDistance = nextLockTargetDistance;
		}
	}	
	// Use this for initialization
	void Start ()
	{		
		Screen.sleepTimeout = 0;
		
		this.NextLockTargetDistance = Single.MaxValue;
		
		GameObject go = GameObject.Find("SpriteManager");
		
		if (go != null) {
			spriteManager = go.GetComponent<SpriteManager>();
		}
		
		this.sprite = this.GetComponent<PackedSprite>();
		this.sprite.PlayAnim("sleep");
		
		myCollider = GetComponent<BoxCollider>();
		
		GameObject ground = GameObject.Find("Ground");
		// Puts the goat's centre half its height above the ground's top, so it rests on the
		// surface.
		y = ground.GetComponent<BoxCollider>().bounds.max.y + myCollider.bounds.size.y/2;
		
		transform.position = new Vector3(transform.position.x, y, transform.position.z);
		
		this.ySpeed = 0;
		this.posX = 0;
		
		controller = this.GetComponent<AccelerometerController>();
		controller.posX = 0;	
		waitToStart = 0;
		
		GameObject loader = GameObject.Find("LevelLoader");
		if (loader != null) {
			levelLoader = loader.GetComponent<LevelLoader>();
		}
	}
	
	private float precision = 100f;
	
	/// <summary>
	/// Truncates toward negative infinity at two decimals: 1.239 gives 1.23, and -1.231 gives
	/// -1.24.
	/// </summary>
	private float RoundToDecimal(float num)
    {
        return Mathf.Floor(num * precision) / precision;
    }
	
	/// <summary>
	/// Units per second along dashVector. DoDash also divides the target distance by it to estimate
	/// the time to hit.
	/// </summary>
	private float dashSpeed = 300f;
	
	public float moveSpeed = 10.0f;
	public float treeSpringJumpFactor = 2.0f;
	public float netSpringJumpFactor = 4.0f;
	public float jump = 80f;
	public float gravity = -370f;
	
	// Update is called once per frame
	void Update ()
	{
		float deltaTime = Time.deltaTime;
		
		// A frame whose deltaTime exceeds the limit is skipped entirely, which avoids a large jump
		// in position; endDashNextUpdate is not counted down on such a frame.
		if(deltaTime > Constants.LimitDeltaTime)
		{
			return;
		}
		
		DoExpression(0.0001f);		
		
		if(endDashNextUpdate > 0)
		{
			endDashNextUpdate--;
		}
		
		if(waitToStart < 50)
		{
			transform.position = new Vector3(posX, y, 0);
			waitToStart++;
			return;
		}
		
		// Velocity is cleared every frame so the physics engine does not move the goat; position
		// is set directly below.
		this.rigidbody.velocity=Vector3.zero;
	
		checkTouch();
		switch(goatActionType)
		{
		case GoatActionType.Default:			
			// Falling ends any kill power and switches to the down animation.
			if(ySpeed < 0)
			{
				haveKillPower = false;
				if(sprite.GetCurAnim() == null || sprite.GetCurAnim().name != "down")
				{
					if(!IsDead)
					{
						sprite.PlayAnim("down");
					}
				}
			}
			else
			{
				if(sprite.GetCurAnim() == null || sprite.GetCurAnim().name != "up")
				{
					if(!IsDead)
					{
						sprite.PlayAnim("up");
					}
				}
			}
			
			// Speed is updated before position. With gravity -370 and a deltaTime of 0.02, ySpeed
			// drops by 7.4 per frame.
			ySpeed += gravity*deltaTime;
			y += ySpeed*deltaTime;
			
			posX = controller.getXPosition(this.gameObject, posX);
			
			transform.position = new Vector3(posX, y, 0);
			break;
		case GoatActionType.Rocket:
			break;
		case GoatActionType.Dash:			
			transform.position += (dashVector*deltaTime);
			y = transform.position.y;
			posX = transform.position.x;
			// Once the goat is above the target, it snaps to the target's x. It then takes the
			// upward speed that peaks jump units above the target's top, and returns to Default.
			if(lockedTarget.transform.position.y < y)
			{
				posX = lockedTarget.transform.position.x;
				var colliderLockTarget = lockedTarget.GetComponent<BoxCollider>();
				var heightDiffLockTarget = colliderLockTarget.bounds.max.y + myCollider.bounds.size.y / 2 - y;
				// Uses v = sqrt(2·g·h). With gravity -370, jump 80 and a heightDiff of 0, this
				// gives sqrt(59200), about 243.
				ySpeed = (float)Math.Sqrt(-2 * gravity* (jump + heightDiffLockTarget));
				NextLockTargetDistance = Single.MaxValue;
				goatActionType = GoatActionType.Default;
				// Gives two more frames of kill power after leaving dash mode.
				endDashNextUpdate = 2;
				// The integer Random.Range excludes its upper bound, so only index 0 or 1 is used.
				audio.clip = fx_dash_hit[UnityEngine.Random.Range(0, 2)];
				audio.Play();
				return;
			}			
			break;
		}	
		if(IsDead)
		{
			// A dead goat that falls faster than 700 stops. Gravity stays 0 on this instance from
			// then on.
			if(ySpeed < -700)
			{
				ySpeed = 0;
				gravity = 0;
			}
		}
	}
	
	void OnCollisionEnter(Collision collision)
	{
		// Collisions are ignored while riding, while dead, and while the goat can kill enemies
		// (dashing or during the grace frames).
		if(!isAttached && !IsDead && !WillKillEnemies)
		{
			GameObject platform = collision.gameObject;
			
			isDash = false;
			
			// A vulture that cannot die only stops a bounce when there is no shield.
			if (platform.tag == "Vulture" && platform.GetComponent<Vulture>().CanDie == false && IsShield == false)
			{
				return;
			}
			
			if(platform.tag == "Platform")
			{
				if(lastPlatform != null)
				{
					// Landing on the same platform again replays the current clip. A new platform
					// plays the current clip and then moves the index forward. A clip is only
					// chosen once an earlier platform exists.
					if(platform.GetInstanceID() == lastPlatform.GetInstanceID())
					{
						audio.clip = fx_shep_audio[current_shep];
					}
					else
					{
						audio.clip = fx_shep_audio[current_shep++];
					}
				}
				
				lastPlatform = platform;
				
				if(current_shep > 11)
					current_shep = 0;
				
				audio.Play();
			}
			
			var collider = platform.GetComponent<BoxCollider>();
			float heightDiff = 0;
			
			if (platform.tag != "BreakablePlatform") {
				// The distance from the goat's centre to where it would rest on the platform's
				// top. Adding it to jump makes the peak jump units above the platform wherever
				// contact happened. Breakable platforms keep 0 and leave ySpeed unchanged, so the
				// goat passes through.
				heightDiff = collider.bounds.max.y + myCollider.bounds.size.y / 2 - y;
			}
			
			if(platform.tag == "TreeSpring")
			{
				platform.GetComponent<PackedSprite>().PlayAnim("Boing");
				// The factor multiplies the height, not the speed. A factor of 2 gives about 1.41
				// times the speed and a peak twice as high.
				ySpeed = (float)Math.Sqrt(-2 * gravity* (jump + heightDiff) * treeSpringJumpFactor);
				DoExpression(0.4f);
			}
			else if(platform.tag == "NetSpring")
			{
				platform.GetComponent<PackedSprite>().PlayAnim("NetBoing");
				ySpeed = (float)Math.Sqrt(-2 * gravity* (jump + heightDiff) * netSpringJumpFactor);
				DoExpression(0.6f);
			}
			else if (platform.tag != "BreakablePlatform") {
				ySpeed = (float)Math.Sqrt(-2 * gravity* (jump + heightDiff));
			}
		}
	}
	
	/// <summary>
	/// Rocket mode stops Update moving the goat. The goat becomes a child placed at the parent's
	/// "AttachPoint" and faces positive x.
	/// </summary>
	public void DoRocketAttach(GameObject parent)
	{	
		haveKillPower = true;
		goatActionType = GoatActionType.Rocket;
		if(parent.tag == "Eagle")
		{
			sprite.PlayAnim("eagle_goat_fly");
		}
		else if(parent.tag == "Rocket")
		{
			sprite.PlayAnim("rocket_goat_fly");
		}
		transform.localScale = new Vector3(Math.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z) ;
		gameObject.transform.parent = parent.transform;
		Transform attachPoint = parent.transform.Find("AttachPoint");
		transform.position = attachPoint.position;
		rigidbody.velocity = Vector3.zero;
		isAttached = true;
	}
	
	/// <summary>
	/// Restores Default physics from the given position and launch speed. Both posX copies are
	/// synced so steering continues from the new x.
	/// </summary>
	public void DoRocketDetach(Vector3 goatPosition, float ySpeed)
	{
		this.ySpeed = ySpeed;
		goatActionType = GoatActionType.Default;
		y = goatPosition.y;
		gameObject.transform.parent = null;
		posX = goatPosition.x;
		controller.posX = goatPosition.x;
		transform.position = goatPosition;
		isAttached = false;
	}
	
	private void checkTouch()
	{
		// Any key press starts a dash attempt, but only while neither arrow key is held.
		if(!Input.GetKey( KeyCode.LeftArrow) && !Input.GetKey( KeyCode.RightArrow))
		{
			if(Input.anyKeyDown )
			{
				if(!this.isAttached && goatActionType != GoatActionType.Dash && !IsDead)
				{
					DoDash();
				}				
			}
		}		
	}

	
	
	private void DoDash()
	{		
		lockedTarget = NextLockTarget;
		
		// With no target offered, the distance stays Single.MaxValue and no dash starts. A dash
		// also needs the target above the goat.
		if(NextLockTargetDistance < Constants.DashDistance)
		{			
			if(lockedTarget.transform.position.y - y > 0)
			{
				audio.clip = fx_dash[UnityEngine.Random.Range(0, 2)];
				audio.Play();
				GoogleAnalyticsFacade.Instance.trackEvent("Endless Gameplay Mode", "Used Dash", "Dashing", 1);
				
				isDash = true;
				
				// Leads moving targets. Example: a target 150 away at speed 300 is aimed at where
				// it will be after 0.5 s.
				var timeToHit = NextLockTargetDistance / dashSpeed;
				var predict = lockedTarget.GetComponent<MovableEntity>();
				
				var lockTargetPosition = predict == null ? lockedTarget.transform.position : lockedTarget.GetComponent<MovableEntity>().PositionInFuture(timeToHit);
				
				dashVector = (Vector3.Normalize(lockTargetPosition - transform.position)*dashSpeed);
				goatActionType = GoatActionType.Dash;				
				// Flips the sprite horizontally to face the dash's x direction.
				transform.localScale = new Vector3(Math.Sign(dashVector.x)*Math.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z) ;
				sprite.PlayAnim("dash");
			}
		}
	}
	
	/// <summary>
	/// Enables the shield.
	/// </summary>
	public void EnableShield()
	{
		// The shield object is created once and reused. Each call restarts its countdown from
		// shieldTime.
		if(this.goatShield == null)
		{
			this.goatShield = Instantiate(this.shieldPrefab, this.transform.position, Quaternion.identity) as GameObject;
			
			this.goatShieldSprite = this.goatShield.GetComponent< PackedSprite >();
			this.goatShieldCode = this.goatShield.GetComponent< Shield >();
			this.goatShield.transform.parent = this.transform;
			
			this.goatShieldSprite.manager = this.spriteManager;
			this.goatShieldSprite.managed = true;
			this.goatShieldSprite.drawLayer = 29;
			
			this.spriteManager.AddSprite(this.goatShieldSprite);
		}
		
		this.goatShieldCode.Reset();
		this.goatShieldCode.StartCountDown(this.shieldTime);
		this.isShield = true;
	}
	
	/// <summary>
	/// Disables the shield.
	/// </summary>
	public void DisableShield()
	{
		
		// Only clears the flag; the shield object stays a child of the goat.
		this.isShield = false;
	}
	
	/// <summary>
	/// Determines whether this instance is shield.
	/// </summary>
	/// <returns><c>true</c> if this instance is shield; otherwise, <c>false</c>.</returns>
	public bool IsShield
	{
		get
		{
			return this.isShield;
		}
	}
	
	/// <summary>
	/// Die this instance.
	/// </summary>
	public void Die()
	{
		// The guard makes repeated calls do nothing. The trigger collider stops OnCollisionEnter,
		// so the dead goat falls through platforms.
		if(!this.dead)
		{
			this.dead = true;
			audio.clip = fx_die;
			audio.Play();
			
			GoogleAnalyticsFacade.Instance.trackEvent("Endless Gameplay Mode", "Die", "Level_"+levelLoader.getCurrentLevel(), 1);
			
			if( isDash == true)
			{
				GoogleAnalyticsFacade.Instance.trackEvent("Endless Gameplay Mode", "Die", "Dashing", 1);
			}
			
			IsDead = true;
			sprite.PlayAnim("die");
			GetComponent<BoxCollider>().isTrigger = true;
		}
	}
	
	public bool CanPickItens
	{
		get
		{
			return !IsDead;
		}
	}
	
	public bool CanAttach
	{
		get
		{
			return !IsDead;
		}
	}
	
	public bool WillKillEnemies
	{
		get
		{
			return this.haveKillPower || (this.goatActionType == GoatActionType.Dash) || (this.endDashNextUpdate>0);
		}
	}
	
	private void DoExpression(float chance)
	{
		// NextDouble is in [0, 1), so the chance is the probability per call. For example, 0.4
		// plays a sound on about 40% of spring bounces.
		if( rnd.NextDouble() < chance )
		{
			audio.clip = fx_expressions[UnityEngine.Random.Range(0,2)];
	        audio.loop = false;
			audio.Play();
		}
	}
}
