/*
 * Wraps a Java plugin object through Unity's Android interop, and show passes share text and links
 * to it along with the current activity.
 */
using UnityEngine;
using System;

public class FacebookPluginFacade : IDisposable
{
	private static FacebookPluginFacade _instance;
	/// <summary>
	/// Each construction, including the lazy one in Instance, creates its own Java plugin object.
	/// </summary>
	private AndroidJavaObject cls_FacebookAgent = new AndroidJavaObject(
		"com.mitetia.unity.plugins.FacebookPlugin");
	
	public FacebookPluginFacade() { }
	
	public static FacebookPluginFacade Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new FacebookPluginFacade();
			}
			return _instance;
		}
	}
	
	public void show(string appID, string appURL, string appIconURL, string title, string msg)
	{
		using (AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			// The activity is read fresh from UnityPlayer on every call, and both wrappers are
			// released once the call returns.
			using (AndroidJavaObject activityContext = cls.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				cls_FacebookAgent.Call("show", appID, appURL, appIconURL, title, msg, activityContext);
			}
		}
	}
	
	public void Dispose()
	{
		cls_FacebookAgent.Dispose();
	}
}
