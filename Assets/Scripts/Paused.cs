/*
 * Links the pause menu's sound button to the saved IsMute preference. Start sets the button's
 * state from the preference (1 means mute). Each change writes the state back and saves it.
 */
using UnityEngine;
using System.Timers;

/// <summary>
/// Paused.
/// </summary>
public class Paused : MonoBehaviour
{
	private UIStateToggleBtn soundButton;
	
	/// <summary>
	/// Start
	/// </summary>
	void Start ()
	{
		soundButton = GameObject.Find("PauseButton").GetComponent<PauseButton>().SoundButton.GetComponent<UIStateToggleBtn>();
		
		bool isMute = (PlayerPrefs.GetInt(PlayerPrefsKeys.IsMute.ToString(), 0) == 1);
		soundButton.SetToggleState(isMute ? 1 : 0);
		
		soundButton.SetValueChangedDelegate(MuteChangeState);
	        
	}
	
	/// <summary>
	/// Update is called once per frame.
	/// </summary>
	void Update ()
	{
		
	}
	
	public void MuteChangeState(IUIObject obj)
	{
		switch(soundButton.StateNum)
		{
			case 0:
				PlayerPrefs.SetInt(PlayerPrefsKeys.IsMute.ToString(), 0);
				PlayerPrefs.Save();
				break;
			case 1:
				PlayerPrefs.SetInt(PlayerPrefsKeys.IsMute.ToString(), 1);
				PlayerPrefs.Save();
				break;
		}
	}
	
	public void GoToMenu()
	{
		// Loads the "menu" scene.
		Application.LoadLevel("menu");
	}
}
