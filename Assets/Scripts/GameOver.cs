/*
 * Drives the game-over panel: Initialize fills the score, high-score and name fields, and Retry or
 * Menu store the score before loading a scene. Scores persist in PlayerPrefs as JSON: a table
 * keyed by game type, each entry a list of name/score tables kept in descending order and capped
 * at ten. The JSON decoder returns numbers as double, hence the casts to double and then to int.
 */
using System;
using System.Collections;
using UnityEngine;

public class GameOver : MonoBehaviour
{
	private int myScore;
	
	private float startTime;
	
	/// <summary>
	/// After this many seconds Update stops counting and sets Screen.sleepTimeout; the count runs
	/// from Start, not from Initialize.
	/// </summary>
	private float countDownSeconds = 15f;
	
	private float restSeconds;
	
	private bool canScreenDarken;
	
	private RatingDialog ratingDialog;
	
	private void Start()
	{
		startTime = Time.time;
	}

	private void Update()
	{
		if (canScreenDarken)
		{
			float timePassed = Time.time - startTime;
		    restSeconds = countDownSeconds - timePassed;
			if (restSeconds <= 0f)
			{
				canScreenDarken = false;
				Screen.sleepTimeout = 60f;
			}
		}
	}
	
	public void Retry()
	{
		SaveScore();
		Application.LoadLevel("loading");
	}
	
	public void Menu()
	{
		SaveScore();
		Application.LoadLevel("menu");
	}
	
	private void SaveScore()
	{
		Hashtable dictScore;
		
		string strKey;
		
		strKey = PlayerPrefsKeys.Scores.ToString();
		
		if (PlayerPrefs.HasKey(strKey))
		{
			dictScore = (Hashtable) Procurios.Public.JSON.JsonDecode(PlayerPrefs.GetString(strKey));
		}
		else
		{
			dictScore = new Hashtable();
			dictScore.Add(GameType.Normal.ToString(), new ArrayList());
		}
		
		ArrayList listScore = (ArrayList) dictScore[GameType.Normal.ToString()];
		string playerName = transform.Find("NameTextField").GetComponent<UITextField>().Text;
		
		bool found = false;
		// The new score goes before the first entry with a strictly lower score, so ties go after
		// existing equal scores: for [50, 30, 30], a 40 lands at index 1 and a 30 is appended.
		for (int i = 0; i < listScore.Count; i ++)
		{
			if (myScore > (int) (double) (((Hashtable) listScore[i])[ScoreKeys.Score.ToString()]))
			{
				Hashtable item = new Hashtable();
				item[ScoreKeys.Name.ToString()] = playerName;
				item[ScoreKeys.Score.ToString()] = myScore;
				listScore.Insert(i, item);
				found = true;
				break;
			}
		}
		
		if (!found)
		{
			Hashtable item = new Hashtable();
			item[ScoreKeys.Name.ToString()] = playerName;
			item[ScoreKeys.Score.ToString()] = myScore;
			listScore.Add(item);
		}
		
		int maxScore = 10;
		// Drops every entry past the tenth, keeping the best ten.
		while (listScore.Count > maxScore)
		{
			listScore.RemoveAt(maxScore);
		}
		
		string jsonScore = Procurios.Public.JSON.JsonEncode(dictScore);
		
		PlayerPrefs.SetString(PlayerPrefsKeys.Scores.ToString(), jsonScore);
		// The entered name is also saved, so the next Initialize pre-fills it.
		PlayerPrefs.SetString(PlayerPrefsKeys.PlayerName.ToString(), playerName);
		PlayerPrefs.Save();
		
		GoogleAnalyticsFacade.Instance.trackEvent("Endless Gameplay Mode", "Score", myScore.ToString(), 1);
	}
	
	public void Twitter() 
	{
		
	}
	
	public void Facebook()
	{
		GoogleAnalyticsFacade.Instance.trackPageView("/Facebook");
		
		// Shares through the plugin facade a message that embeds myScore.
		FacebookPluginFacade.Instance.show("YOUR_FACEBOOK_APP_ID", "links.example/go-go-goat",
			"https://images.example/GoGoGoat/Icon.png"
			,"Go-Go-Goat! FREE Android Game"
		,"I climbed up to " + myScore + " points! Beat that!"
		);
	}
	
	public void Initialize()
	{
		canScreenDarken = true;
		
		GameObject.Find("AlertDialogPlugin").GetComponent<RatingDialog>().CheckToShowRateDialog();
		
		myScore = GameObject.Find("Score").GetComponent<Score>().MyScore;
		
		transform.Find("ScoreLabel").GetComponent<SpriteText>().Text = myScore.ToString();
		
		string strKey = PlayerPrefsKeys.Scores.ToString();
		
		int highScore = myScore;
		
		if (PlayerPrefs.HasKey(strKey))
		{
			string jsonScore = PlayerPrefs.GetString(strKey);
			
			Debug.Log(jsonScore);

			Hashtable dictScore = (Hashtable) Procurios.Public.JSON.JsonDecode(jsonScore);
			// Index 0 holds the best score, because SaveScore keeps the list sorted in descending
			// order.
			int HighScoreInDB = (int) (double) (((Hashtable) ((ArrayList) dictScore[GameType.Normal.ToString()])[0]) [ScoreKeys.Score.ToString()]);
			highScore = Math.Max(HighScoreInDB, highScore);
		}
		
		transform.Find("HighScore").GetComponent<SpriteText>().Text = highScore.ToString();
		
		strKey = PlayerPrefsKeys.PlayerName.ToString();
		// Default name used when none has been saved yet.
		string name = "Goat";
		if (PlayerPrefs.HasKey(strKey))
		{
			name = PlayerPrefs.GetString(strKey);
		}
		transform.Find("NameTextField").GetComponent<UITextField>().Text = name;
	}
}
