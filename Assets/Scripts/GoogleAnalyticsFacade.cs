using System;
using UnityEngine;

/// <summary>
/// Lazily built singleton over static calls on two Java classes. Both class handles are bound when
/// the instance is built, so the first Instance access must happen inside the running Android
/// player.
/// </summary>
public class GoogleAnalyticsFacade: IDisposable {

	private static GoogleAnalyticsFacade _instance;

	// All references required by the Java plugin are created here.
	private AndroidJavaClass cls_AnalyticsAgent = new AndroidJavaClass("com.pelvilor.unityanalytics.GoogleAnalyticsUnityPluginActivity");
	private AndroidJavaClass cls_PELVILORLogger = new AndroidJavaClass("com.pelvilor.unityanalytics.PelvilorLogger");

	public bool SessionStarted {
		get;
		private set;
	}

	public static GoogleAnalyticsFacade Instance {
		get {
			if (_instance == null) {
				Debug.Log (">>>> New Instance Google Analytics!");
				_instance = new GoogleAnalyticsFacade();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Starts the session. - Should be called when the app starts-up.
	/// </summary>
	/// <param name="apiKey">Api key.</param>
	/// <param name="interval">Dispatch Interval.</param>
	public void startSession(string apiKey, int interval) {

		// Set before the Java call, so it already reads true if startNewSession throws.
		SessionStarted = true;

		// Get the current activity of the App - Required for Java to C# bridge.
		using (AndroidJavaClass actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{			
			// The activity is looked up on every call rather than cached, and both handles are
			// released when the using blocks end.
			using (AndroidJavaObject activity = actClass.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				// The argument order must match the Java method's parameter list. The int interval
				// is boxed and crosses as a Java int.
				cls_AnalyticsAgent.CallStatic("startNewSession", new System.Object[] { apiKey, interval, activity });
			}
		}
	}

	/// <summary>
	/// Ends session - Should be called when the app closes.
	/// </summary>
	public void endSession() {
		// Cleared before the Java call, so it reads false even if endSession fails.
		SessionStarted = false;
		cls_AnalyticsAgent.CallStatic("endSession");
	}

	/// <summary>
	/// Tracks the event passes.
	/// </summary>
	/// <param name="category">Category of the Event.</param>
	/// <param name="action">Action of the Event.</param>
	/// <param name="opt_label">Option label for the event.</param>
	/// <param name="opt_value">Option's associated value for the Event.</param>
	public void trackEvent(string category, string action, string opt_label, int opt_value) {
		cls_AnalyticsAgent.CallStatic("trackEvent", new System.Object[] { category, action, opt_label, opt_value });
	}

	/// <summary>
	/// Tracks the page view.
	/// </summary>
	/// <param name="category">Category name of the screen to track.</param>
	public void trackPageView(string category) {
		cls_AnalyticsAgent.CallStatic("trackPageView", new System.Object[] { category });
	}

	/// <summary>
	/// Sends the info if necessary.
	/// </summary>
	public void sendInfoIfNecessary() {
		using (AndroidJavaClass actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{			
			using (AndroidJavaObject activity = actClass.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				cls_PELVILORLogger.CallStatic("SendInfoIfNecessary", new System.Object[]{activity});
			}
		}
	}

	/// <summary>
	/// Dispose the analytics agent.
	/// </summary>
	public void Dispose() {
		//! Released the agent here
		cls_AnalyticsAgent.Dispose();
		cls_PELVILORLogger.Dispose();
	}
}
