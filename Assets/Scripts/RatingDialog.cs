/*
 * Counts launches while the player has not answered the rating prompt and shows the prompt at set
 * counts. OnClick records the answer.
 */
using UnityEngine;

public class RatingDialog : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	/// <summary>
	/// Counts only while Rated is 0. At 5 the prompt shows once and LaunchedFiveTimes is set. At 10
	/// the counter resets to 0, so the prompt recurs every tenth call, and the 5 branch never fires
	/// again because its flag stays 1.
	/// </summary>
	public void CheckToShowRateDialog() {
		if (PlayerPrefs.GetInt(PlayerPrefsKeys.Rated.ToString()) == 0) {
			PlayerPrefs.SetInt(PlayerPrefsKeys.LaunchedGameTimes.ToString(), PlayerPrefs.GetInt(PlayerPrefsKeys.LaunchedGameTimes.ToString()) + 1);
			Debug.Log("Launched Times " + PlayerPrefs.GetInt(PlayerPrefsKeys.LaunchedGameTimes.ToString()));
			if ((PlayerPrefs.GetInt(PlayerPrefsKeys.LaunchedGameTimes.ToString()) == 5) && (PlayerPrefs.GetInt(PlayerPrefsKeys.LaunchedFiveTimes.ToString()) == 0)) {
				PlayerPrefs.SetInt(PlayerPrefsKeys.LaunchedFiveTimes.ToString(), 1);
				AlertDialogFacade.Instance.ShowDialog("Congratulations!!!","Rate 5 Stars for FREE updates!");
			} else if (PlayerPrefs.GetInt(PlayerPrefsKeys.LaunchedGameTimes.ToString()) == 10) {
				PlayerPrefs.SetInt(PlayerPrefsKeys.LaunchedGameTimes.ToString(), 0);
				AlertDialogFacade.Instance.ShowDialog("Congratulations!!!","Rate 5 Stars for FREE updates!");
			}
		}
		PlayerPrefs.Save();
	}
	
	
	/// <summary>
	/// YES and NO both set Rated to 1, which stops counting; LATER leaves it 0 so counting
	/// continues. Each choice is sent as an analytics event.
	/// </summary>
	void OnClick(string message) {
		if (message == "YES") {
			GoogleAnalyticsFacade.Instance.trackEvent("Endless Gameplay Mode", "Rating", "YES", 1);
			PlayerPrefs.SetInt(PlayerPrefsKeys.Rated.ToString(), 1);
		} else if (message == "NO") {
			GoogleAnalyticsFacade.Instance.trackEvent("Endless Gameplay Mode", "Rating", "NO", 1);
			PlayerPrefs.SetInt(PlayerPrefsKeys.Rated.ToString(), 1);
		} else if (message == "LATER") {
			GoogleAnalyticsFacade.Instance.trackEvent("Endless Gameplay Mode", "Rating", "LATER", 1);
			PlayerPrefs.SetInt(PlayerPrefsKeys.Rated.ToString(), 0);
		}
		PlayerPrefs.Save();
	}
	

}
