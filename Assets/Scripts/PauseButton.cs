/*
 * Shows and hides the pause overlay and controls game time and volume. Start looks up and hides
 * the overlay objects, places the button near the top-right of the camera view, and links the
 * button to TogglePause. Pausing sets timeScale and volume to 0. Resuming restores time and the
 * saved mute setting. Escape opens the game-over menu when the goat is dead and otherwise toggles
 * the button.
 */
using UnityEngine;

/// <summary>
/// class responsible for displaying the pause ui and handling its related events
/// </summary>
public class PauseButton : MonoBehaviour
{
	private float width;
	private float height;
	
	private GameObject pauseBackground = null;
	private GameObject pausedLabel = null;
	private GameObject menu = null;
	
	private GameObject soundButton = null;
	
	private UIStateToggleBtn button;
	
	private Goat goat;
	
	private bool isPaused = false;
	
	/// <summary>
	/// Each lookup is cached after its first GameObject.Find. Find skips inactive objects, so the
	/// first access must happen while the object is active, which Start does before hiding it.
	/// </summary>
	private GameObject Menu
	{
		get
		{
			if(menu == null)
				menu = GameObject.Find("Menu");
			
			return menu;
		}
	}
	
	public GameObject SoundButton
	{
		get
		{
			if(soundButton == null)
				soundButton = GameObject.Find("SoundButton");
			
			return soundButton;
		}
	}
	
	private GameObject PauseBackground
	{
		get
		{
			if(pauseBackground == null)
				pauseBackground = GameObject.Find ("PauseBackground");
				
			return pauseBackground;
		}
	}
	
	private GameObject PausedLabel
	{
		get
		{
			if(pausedLabel == null)
				pausedLabel = GameObject.Find ("PausedLabel");
				
			return pausedLabel;
		}
	}
	
	void Start ()
	{
		goat = GameObject.Find("Goat").GetComponent<Goat>();
		
		PauseBackground.active = false;
		PausedLabel.active = false;
		Menu.active = false;
		SoundButton.active = false;
		
		Vector3 start = Camera.mainCamera.ScreenToWorldPoint(new Vector3(0,0,0));
		Vector3 end = Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
		Vector3 size = end - start;
		width = size.x;
		height = size.y;
		
		Vector3 parentPosition = transform.parent.transform.position;
		// width and height are the screen's size in world units. The button sits 10 units left of
		// the right edge and 31 units below the top, relative to the parent.
		transform.position = new Vector3(parentPosition.x + width/2 - 10, parentPosition.y + height/2 - 8 - 23, transform.position.z);
		
		button = GetComponent<UIStateToggleBtn>();
		button.SetValueChangedDelegate(ChangeState);
		
		// timeScale carries across scene loads, so a scene left while paused would otherwise start
		// frozen.
		Time.timeScale = 1;
	}
	
	public void ChangeState(IUIObject obj)
	{
		TogglePause(false);
	}
	
	public void TogglePause(bool forcePause)
	{
		bool isMute = (PlayerPrefs.GetInt(PlayerPrefsKeys.IsMute.ToString(), 0) == 1);
		
		// forcePause pauses even when already paused; otherwise the call toggles.
		if(forcePause || !isPaused)
		{
			isPaused = true;
			Time.timeScale = 0;
			PauseBackground.active = true;
			PausedLabel.active = true;
			Menu.active = true;
			SoundButton.active = true;
			AudioListener.volume = 0;
		}
		else
		{
			isPaused = false;
			Time.timeScale = 1;
			PauseBackground.active = false;
			PausedLabel.active = false;
			Menu.active = false;
			SoundButton.active = false;
			AudioListener.volume = isMute ? 0 : 1;
		}
	}
	
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(goat.IsDead)
			{
				GameObject.Find("GameOver(Clone)").GetComponent<GameOver>().Menu();
			}
			else
			{
				button.ToggleState();
			}
		}
	}
	
	public void OnApplicationPause(bool pause)
	{
		if(isPaused == false&& button != null)
		{
			// When the app goes to the background while unpaused, the button is set to state 1.
			button.SetToggleState(1);
		}
	}
}
