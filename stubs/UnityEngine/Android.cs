// Stand-in for the engine's Android bridge (AndroidJavaObject, AndroidJavaClass) and for the Java
// classes the game's facades reach through it. Each call is handed, by Java class name, to a plain
// stand-in below that prints one line naming the call and its arguments; a class with no stand-in
// throws, as on a device without that plugin.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		static readonly Dictionary<string, Type> standIns = new Dictionary<string, Type>
		{
			{ "com.unity3d.player.UnityPlayer", typeof(Java.UnityPlayer) },
			{ "com.pelvilor.unityanalytics.GoogleAnalyticsUnityPluginActivity", typeof(Java.AnalyticsActivity) },
			{ "com.pelvilor.unityanalytics.PelvilorLogger", typeof(Java.AnalyticsLogger) },
			{ "com.mitetia.unity.plugins.FacebookPlugin", typeof(Java.FacebookPlugin) },
			{ "com.mitetia.unity.android.plugins.inapppurchase.InAppPurchasePlugin", typeof(Java.InAppPurchasePlugin) },
			{ "com.mitetia.unity.plugins.AlertDialogPlugin", typeof(Java.AlertDialogPlugin) },
		};

		readonly string className;
		readonly Type type;
		readonly object instance;

		public AndroidJavaObject(string className, params object[] args) : this(className, false) { }

		internal AndroidJavaObject(string className, bool isClass)
		{
			this.className = className;
			if (!standIns.TryGetValue(className, out type)) throw new Exception("java.lang.ClassNotFoundException: " + className);
			instance = isClass ? null : Activator.CreateInstance(type);
		}

		AndroidJavaObject(string name, object instance)
		{
			className = name;
			type = instance.GetType();
			this.instance = instance;
		}

		public void Call(string methodName, params object[] args) { Invoke(instance, methodName, args); }

		protected void Invoke(object target, string methodName, object[] args)
		{
			Engine.Out.WriteLine("[java] " + className + "." + methodName + "(" + string.Join(", ", args.Select(Show)) + ")");
			MethodInfo method = type.GetMethods().FirstOrDefault(m => m.Name == methodName && m.IsStatic == (target == null) && m.GetParameters().Length == args.Length);
			if (method == null) throw new Exception("java.lang.NoSuchMethodError: " + className + "." + methodName);
			method.Invoke(target, args.Select(a => a is AndroidJavaObject ? ((AndroidJavaObject) a).instance : a).ToArray());
		}

		protected AndroidJavaObject StaticField(string name) { return new AndroidJavaObject(className + "." + name, type.GetField(name).GetValue(null)); }

		static string Show(object arg) { return arg is AndroidJavaObject ? ((AndroidJavaObject) arg).className : arg is string ? "\"" + arg + "\"" : Convert.ToString(arg); }

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { }

		public void CallStatic(string methodName, params object[] args) { Invoke(null, methodName, args); }

		public T GetStatic<T>(string fieldName) { return (T) (object) StaticField(fieldName); }
	}
}

namespace UnityEngine.Java
{
	// Plain stand-ins for the Java side: the bridge prints each call; these only take it.
	public class UnityPlayer { public static readonly Activity currentActivity = new Activity(); }

	public class Activity { }

	public class AnalyticsActivity
	{
		public static void startNewSession(string apiKey, int interval, Activity activity) { }
		public static void endSession() { }
		public static void trackEvent(string category, string action, string label, int value) { }
		public static void trackPageView(string page) { }
	}

	public class AnalyticsLogger { public static void SendInfoIfNecessary(Activity activity) { } }

	public class FacebookPlugin { public void show(string appID, string appURL, string iconURL, string title, string message, Activity activity) { } }

	/// <summary>Billing stand-in: every request is answered unpaid.</summary>
	public class InAppPurchasePlugin
	{
		public void initialize(Activity activity) { }
		public void requestPurchase(string productID, string payload) { Engine.Out.WriteLine("[java] purchase " + productID + ": unpaid"); }
	}

	/// <summary>The player's answer comes back as the Java side's message would: OnClick on the object AlertDialogPlugin.</summary>
	public class AlertDialogPlugin { public void showDialog(string title, string message, Activity activity) { } }
}
