using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the host in this process, on its own PlayerPrefs file and data folder, and keeps what it prints.</summary>
public sealed class HostRun : IDisposable
{
	readonly StringWriter output = new StringWriter();
	public readonly string Folder = Path.Combine(Path.GetTempPath(), "host-" + Guid.NewGuid().ToString("N"));
	public string Data = Host.AssetsFolder();

	public HostRun()
	{
		Directory.CreateDirectory(Folder);
		Engine.Out = output;
	}

	/// <summary>A fresh launch of the host at this scene: engine, facades and PlayerPrefs are read anew.</summary>
	public HostRun Start(string scene)
	{
		Engine.Reset();
		foreach (Type facade in new[] { typeof(GoogleAnalyticsFacade), typeof(InAppPurchaseFacade), typeof(FacebookPluginFacade), typeof(AlertDialogFacade) })
			facade.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		Host.Start(scene, Path.Combine(Folder, "prefs.json"), Data);
		return this;
	}

	public HostRun Do(params string[] commands)
	{
		foreach (string command in commands) Host.Do(command);
		return this;
	}

	/// <summary>Makes a chunk as a designer does (level-design scene, place, Create Level) in this run's own data folder, beside the shipped ones.</summary>
	public HostRun Chunk(string scene, params string[] places)
	{
		Data = Path.Combine(Folder, "Assets");
		string levels = Path.Combine(Data, "Resources", "SerializadedLevels");
		Directory.CreateDirectory(levels);
		foreach (string shipped in Directory.GetFiles(Path.Combine(Host.AssetsFolder(), "Resources", "SerializadedLevels")))
			File.Copy(shipped, Path.Combine(levels, Path.GetFileName(shipped)), true);
		return Start(scene).Do(places).Do("gui Create Level");
	}

	/// <summary>Runs frames until the condition holds; false if it never does within the limit.</summary>
	public bool Until(Func<bool> condition, int limit = 600)
	{
		for (int i = 0; i < limit && !condition(); i++) Host.Do("frames 1");
		return condition();
	}

	public string Output { get { return output.ToString(); } }

	/// <summary>How many times part stands in text.</summary>
	public static int Count(string text, string part) { return Regex.Matches(text, Regex.Escape(part)).Count; }

	public static GameObject Find(string name) { return GameObject.Find(name); }
	public static T Get<T>(string name) where T : class { return GameObject.Find(name).GetComponent<T>(); }
	public static T Field<T>(object target, string name)
	{
		return (T) target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
	}
	public static void SetField(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	public void Dispose()
	{
		Engine.Out = Console.Out;
		Directory.Delete(Folder, true);
	}
}
