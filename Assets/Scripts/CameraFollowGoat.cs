/*
 * Keeps the main camera, two background cameras and the sprite manager level with the goat while
 * it climbs, and scrolls two more background cameras by a linear function of the score. Once
 * GoatFalling is called, the camera switches from tracking to a slowing fall toward a rest height
 * worked out in advance. It also enables the game-over camera, hides the HUD camera and places the
 * LevelLoader's GameOver panel below that height. Start must run before Update or GoatFalling,
 * because it finds every scene object by name.
 */
using System;
using UnityEngine;

public class CameraFollowGoat : MonoBehaviour
{
	public bool canDecreaseY;
	
	private GameObject goat;
	
	private float myY;
	
	private bool goatFallingMode;
	
	private float cameraSpeed;
	
	/// <summary>
	/// Upward acceleration applied to the negative fall speed; GoatFalling also uses it to predict
	/// where the fall stops.
	/// </summary>
	private float cameraAcc = 1500f;
	
	private float gameOverY;
	
	private GameObject spriteManager;
	
	private GameObject gameOverCamera;
	
	private GameObject backgroundCamera;
	
	private GameObject backgroundUpperCamera;
	
	private GameObject backgroundCamera_03;
	
	private GameObject backgroundCamera_04;
	
	private GameObject HUDCamera { get; set;}
	
	private Score score;
	
    void Start()
    {
		backgroundCamera = GameObject.Find("BackgroundCamera");
		backgroundUpperCamera = GameObject.Find("BackgroundUpperCamera");
		backgroundCamera_03 = GameObject.Find("BackgroundCamera_03");
		backgroundCamera_04 = GameObject.Find("BackgroundCamera_04");
		
		goat = GameObject.Find("Goat");
		// myY starts at the camera's own height, so with canDecreaseY off the camera never drops
		// below its starting y.
		myY = transform.position.y;
		score = GameObject.Find("Score").GetComponent<Score>();
		HUDCamera = GameObject.Find("HUD_Camera");
		spriteManager = GameObject.Find("SpriteManager");
		
		gameOverCamera = GameObject.Find("GameOverCamera");
		if (gameOverCamera != null)
		{
			gameOverCamera.active = false;
		}
    }

	void Update()
	{
		float deltaTime = Time.deltaTime;
		
		// Frames longer than the cap are skipped entirely, so nothing moves during a long hitch.
		if (deltaTime > Constants.LimitDeltaTime)
		{
			return;
		}
		
		if (!goatFallingMode)
		{
			if (!canDecreaseY)
			{
				// The camera rises with the goat but keeps its highest y when the goat drops.
				myY = Math.Max(myY, goat.transform.position.y);
			}
			else
			{
				myY = goat.transform.position.y;
			}
			transform.position = new Vector3(transform.position.x, myY, transform.position.z);
			
			if (backgroundCamera != null)
			{
				backgroundCamera.transform.position = new Vector3(backgroundCamera.transform.position.x, myY, backgroundCamera.transform.position.z);
			}
			if (backgroundUpperCamera != null)
			{
				backgroundUpperCamera.transform.position = new Vector3(backgroundUpperCamera.transform.position.x, myY, backgroundUpperCamera.transform.position.z);
			}
		}
		else
		{
			cameraSpeed += cameraAcc * deltaTime;
			
			// The speed climbs from negative to zero and is clamped there; for example, -400
			// reaches 0 after about 0.27 s at 1500 per second squared.
			cameraSpeed = Math.Min(cameraSpeed, 0f);
			
			if (cameraSpeed != 0f)
			{
				transform.position = new Vector3(transform.position.x, transform.position.y + cameraSpeed * deltaTime, transform.position.z);
				
				if (backgroundCamera != null)
				{
					backgroundCamera.transform.position = new Vector3(backgroundCamera.transform.position.x, transform.position.y, backgroundCamera.transform.position.z);
				}
				if (backgroundUpperCamera != null)
				{
					backgroundUpperCamera.transform.position = new Vector3(backgroundUpperCamera.transform.position.x, transform.position.y, backgroundUpperCamera.transform.position.z);
				}
			}
			else
			{
				// Once the speed reaches zero, the camera snaps to the rest height, so the
				// frame-sized steps of the fall need not land on it exactly.
				transform.position = new Vector3(transform.position.x, gameOverY + 10f, transform.position.z);
				
				if (backgroundCamera != null)
				{
					backgroundCamera.transform.position = new Vector3(backgroundCamera.transform.position.x, gameOverY + 10f, backgroundCamera.transform.position.z);
				}
				if (backgroundUpperCamera != null)
				{
					backgroundUpperCamera.transform.position = new Vector3(backgroundUpperCamera.transform.position.x, gameOverY + 10f, backgroundUpperCamera.transform.position.z);
				}
			}
		}
		
		
		if (backgroundCamera_03 != null && backgroundCamera_03.active)
		{
			// At score 0 this puts the camera at -284.65, and y grows by 0.0105665 per point.
			backgroundCamera_03.transform.position = new Vector3(backgroundCamera_03.transform.position.x,	-284.65f + (score.MyScore * .0105665f) , backgroundCamera_03.transform.position.z);
		}
		
		if (backgroundCamera_04 != null && backgroundCamera_04.active)
		{
			backgroundCamera_04.transform.position = new Vector3(backgroundCamera_04.transform.position.x,	-284.65f + (score.MyScore * .0105665f) , backgroundCamera_04.transform.position.z);
		}
		
		if (gameOverCamera != null && gameOverCamera.active)
		{
			gameOverCamera.transform.position = transform.position;
		}	
		
		if (spriteManager != null)
		{
			spriteManager.transform.position = new Vector3(spriteManager.transform.position.x, transform.position.y, 0f);
		}

	}
	
	public void GoatFalling()
	{
		if (!goatFallingMode)
		{
			gameOverCamera.active = true;
			
			HUDCamera.active = false;
			// The fall speed is four times the goat's vertical speed; a zero or positive value is
			// clamped to zero on the next Update, so the camera jumps straight to the rest height.
			cameraSpeed = goat.GetComponent<Goat>().ySpeed * 4;
		    goatFallingMode = true;
			
			// Stopping distance is v²/(2a): a speed of -400 gives 160000/3000, so the camera comes
			// to rest about 53.3 units lower.
			gameOverY = transform.position.y - (cameraSpeed * cameraSpeed) / (2 * cameraAcc);
			
			GameObject loaderObj = GameObject.Find("LevelLoader");
			if (loaderObj != null)
			{
				LevelLoader loader = loaderObj.GetComponent<LevelLoader>();
				// The game-over panel sits 10 below gameOverY, while the camera settles 10 above
				// it.
				loader.GameOver.transform.position = new Vector3(0f, gameOverY - 10f, -10f);
				loader.GameOver.GetComponent<GameOver>().Initialize();
			}
		}
	}
}
