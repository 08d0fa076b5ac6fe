/*
 * Runs the title screen: restores the saved mute state, bounces the goat over a fixed floor with
 * simple gravity, and goes through the loading scene when Play is pressed. Awake applies the saved
 * volume before Start runs, and Start then sets the toggle button from the same PlayerPrefs value.
 */
using UnityEngine;

public class Title : MonoBehaviour 
{
	private float gravity = -370f;
	
	public AudioSource fx_buttons;

	public AudioSource fx_play_button;
	
	private PackedSprite goatSprite;
	
	private GameObject goat;
	
	private float goatY;
	
	private float goatYSpeed;

	private float treeY;

	private int counter;
	
	private int treeIsDown;
	
	private UIButton playButton;
	
	private UIStateToggleBtn soundButton;
	
	private void Start()
	{
		Time.timeScale = 1f;
		goat = GameObject.Find("Goat");
		goatSprite = goat.GetComponent<PackedSprite>();
		goatSprite.PlayAnim("up");
		goatY = goat.transform.position.y;
		// The floor is the goat's starting height, so the first Update already counts as a landing
		// and launches the goat.
		treeY = goatY;
		playButton = GameObject.Find("PlayButton").GetComponent<UIButton>();
		soundButton = GameObject.Find ("SoundButton").GetComponent<UIStateToggleBtn>();
		bool isMute = PlayerPrefs.GetInt (PlayerPrefsKeys.IsMute.ToString (), 0) == 1;
		soundButton.SetToggleState (isMute ? 1 : 0);
		soundButton.SetValueChangedDelegate(MuteChangeState);
			
		GoogleAnalytics ga = GameObject.Find("GoogleAnalytics").GetComponent<GoogleAnalytics>();
		
		if (!ga.isSessionStarted())
		{
			ga.StartSession();
			
			GoogleAnalyticsFacade.Instance.trackPageView("/Main Menu");
		}
	}
	
	public void Awake()
	{
		bool isMute = PlayerPrefs.GetInt (PlayerPrefsKeys.IsMute.ToString (), 0) == 1;
		AudioListener.volume = isMute ? 0 : 1;
	}
	
	public void MoreGames()
	{
		GoogleAnalyticsFacade.Instance.trackPageView("/More Games");
			
		Application.OpenURL("http://studio.example/links/market.php");
	}
	
	public void MuteChangeState(IUIObject obj) {
		// State 0 unmutes and state 1 mutes; both save the choice right away.
		switch (soundButton.StateNum) {
		case 0: //on
			PlayerPrefs.SetInt(PlayerPrefsKeys.IsMute.ToString(), 0);
			PlayerPrefs.Save();
			fx_buttons.Play();
			AudioListener.volume = 1;
			break;
		case 1: //off
			PlayerPrefs.SetInt(PlayerPrefsKeys.IsMute.ToString(), 1);
			PlayerPrefs.Save();
			fx_buttons.Play();
			AudioListener.volume = 0;
			break;
		}
	}
	
	private void Update()
	{
		// Counts the first 20 frames, and Play is ignored until then.
		if (counter < 20) 
		{
			counter ++;
		}
		
		if (Input.GetKeyDown (KeyCode.Escape)) {
			Application.Quit();
		}
		
		if (treeY >= goatY)
		{
			// Each landing relaunches the goat at 180; with gravity at -370 it peaks after about
			// 0.49 s, roughly 43.8 units up.
			goatYSpeed = 180f;
			goatY = treeY;
			playButton.SetCurFrame(1);
			// Keeps the play button on frame 1 for 10 frames after each landing.
			treeIsDown = 10;
		}
		
		if (treeIsDown > 0)
		{
			treeIsDown --;
			if (treeIsDown == 0)
			{
				playButton.SetCurFrame(0);
			}
		}
		
		if (goatYSpeed > 0f && goatSprite.GetCurAnim().name != "up")
		{
			goatSprite.PlayAnim("up");
		}
		else if  (goatYSpeed < 0f && goatSprite.GetCurAnim().name != "down")
		{
			goatSprite.PlayAnim("down");
		}
		
		float time = Time.deltaTime;
		goatYSpeed += gravity * time;
		goatY += goatYSpeed * time;
		goat.transform.position = new Vector3(goat.transform.position.x, goatY, 0f);
	}
	
	public void Play()
	{
		if (counter >= 20)
		{
			GoogleAnalyticsFacade.Instance.trackPageView("/Gameplay");
				
			fx_play_button.Play();
			// The scene changes only if the click sound reports that it is playing.
			if (fx_play_button.isPlaying)
			{
				Application.LoadLevel("loading");
			}
		}
	}
}
