/*
 * Wraps a Java in-app purchase plugin object behind a lazily created singleton. Init passes the
 * plugin the current Unity activity, RequestPurchase forwards a product ID and payload string to
 * it, and Dispose releases the Java object reference.
 */
using UnityEngine;
using System;

public class InAppPurchaseFacade: IDisposable {

	private static InAppPurchaseFacade _instance;

	// All references required by the Java plugin are created here.
	private AndroidJavaObject cls_IAP = new AndroidJavaObject("com.mitetia.unity.android.plugins.inapppurchase.InAppPurchasePlugin");

	public static InAppPurchaseFacade Instance {
		get {
			if (_instance == null) {
				_instance = new InAppPurchaseFacade();
			}
			return _instance;
		}
	}

	public void Init() {
		using (AndroidJavaClass actClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {			
			// The activity is read from UnityPlayer's static currentActivity field, and its C#
			// wrapper is released once initialize returns.
			using (AndroidJavaObject activity = actClass.GetStatic<AndroidJavaObject> ("currentActivity")) {
				this.cls_IAP.Call ("initialize", activity);
			}
		}
	}

	public void RequestPurchase(string productID, string payload) {
		this.cls_IAP.Call ("requestPurchase", productID, payload);
	}

	public void Dispose() {
		cls_IAP.Dispose ();
	}
}
