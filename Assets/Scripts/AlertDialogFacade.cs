using UnityEngine;
using System;

public class AlertDialogFacade : IDisposable
{
	private static AlertDialogFacade _instance;
	private AndroidJavaObject cls_AlertDialog = new AndroidJavaObject(
		"com.mitetia.unity.plugins.AlertDialogPlugin");
	
	public static AlertDialogFacade Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new AlertDialogFacade();
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Shows a YES / NO / LATER dialog; the Java side answers with OnClick on the object
	/// AlertDialogPlugin.
	/// </summary>
	public void ShowDialog(string title, string message)
	{
		using (AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject activityContext = cls.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				cls_AlertDialog.Call("showDialog", title, message, activityContext);
			}
		}
	}
	
	public void Dispose()
	{
		cls_AlertDialog.Dispose();
	}
}
