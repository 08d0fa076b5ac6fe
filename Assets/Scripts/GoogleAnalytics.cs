using UnityEngine;

/// <summary>
/// Google analytics controller
/// </summary>
public class GoogleAnalytics : MonoBehaviour
{
	/// <summary>
	/// Your Analytics ID
	/// </summary>
	public string AnalyticsID;
	
	/// <summary>
	/// Interval, in minutes, that a new visit is recorded
	/// </summary>
	public int Interval;
	
	/// <summary>
	/// The tracker.
	/// </summary>
	private GoogleAnalyticsFacade tracker;
	
	/// <summary>
	/// Starts the session.
	/// </summary>
	public void StartSession()
	{
		tracker = GoogleAnalyticsFacade.Instance;
		// Prevents starting a second session when one is already open.
		if(!isSessionStarted())
		{
			tracker.startSession(AnalyticsID, Interval);
			tracker.sendInfoIfNecessary();
			
			Debug.Log (">>>>>>> Analytics - Start Session");
		}
	}
	
	/// <summary>
	/// Ends the session on Apply pause
	/// </summary>
	/// <param name="pause">If set to <c>true</c> pause.</param>
	public void OnApplicationPause(bool pause)
	{
		// On pause the current score is sent before the session ends.
		if(pause)
		{
			// Only an open session is ended, and only then is the tracker kept for resume.
			tracker = isSessionStarted() ? GoogleAnalyticsFacade.Instance : null;
			
			if(tracker != null)
			{
				GameObject go = GameObject.Find("Score");
				if(go!=null)
				{
					tracker.trackEvent("Endless Gameplay Mode","Score",go.GetComponent<Score>().MyScore.ToString(),1);
				}
				
				tracker.endSession();
				Debug.Log (">>>>>>>>>> End Session");
			}
		}
		else
		{
			// A session restarts only if a tracker was fetched earlier.
			if(tracker != null)
			{
				StartSession();
			}
		}
	}
	
	/// <summary>
	/// Ends the session on aplication quit
	/// </summary>
	void OnApplicationQuit()
	{
		if(isSessionStarted())
		{
			tracker.endSession();
			Debug.Log (">>>>>>>>>> End Session");
		}
	}
	
	/// <summary>
	/// Determines whether this instance is session started.
	/// </summary>
	/// <returns><c>true</c> if this instance is session started; otherwise, <c>false</c>.</returns>
	public bool isSessionStarted()
	{
		tracker = GoogleAnalyticsFacade.Instance;
		
		return tracker != null && tracker.SessionStarted;
	}
}
