// Stand-in for the engine's static services (time, input, screen, application, saved preferences,
// log, immediate GUI, resources): only the members the game's scripts call, fed by the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class Time
	{
		/// <summary>The host's frame step times timeScale: 0 while paused.</summary>
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1;
		/// <summary>The scaled frame steps added up.</summary>
		public static float time { get; internal set; }
	}

	public enum KeyCode { Escape, LeftArrow, RightArrow, UpArrow, DownArrow, Space, Return }

	public static class Input
	{
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		internal static bool tapped;

		public static Vector3 acceleration;

		public static bool GetKey(KeyCode key) { return held.Contains(key) || down.Contains(key); }
		/// <summary>Down for exactly one frame.</summary>
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		/// <summary>A key press or a tap in this frame.</summary>
		public static bool anyKeyDown { get { return down.Count > 0 || tapped; } }
	}

	public static class Screen
	{
		public static int width = 320;
		public static int height = 480;
		public static float sleepTimeout;
	}

	public enum RuntimePlatform { IPhonePlayer, Android }

	public static class Application
	{
		/// <summary>The folder Resources are read from and Create Level writes under: the repo's Assets folder.</summary>
		public static string dataPath;
		public static string loadedLevelName { get; internal set; }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		/// <summary>The switch happens at the end of the frame.</summary>
		public static void LoadLevel(string name) { Engine.nextLevel = name; }
		public static void LoadLevelAsync(string name) { Engine.nextLevel = name; }
		public static void OpenURL(string url) { Engine.Out.WriteLine("OpenURL " + url); }
		public static void Quit() { Engine.Quit(); }
	}

	/// <summary>Ints and strings by key, kept in a JSON file (Engine.PrefsFile) from one launch to the next.</summary>
	public static class PlayerPrefs
	{
		class Store { public Dictionary<string, int> ints = new Dictionary<string, int>(); public Dictionary<string, string> strings = new Dictionary<string, string>(); }
		static Store store;
		static string loadedFrom;

		static Store Data
		{
			get
			{
				if (store == null || loadedFrom != Engine.PrefsFile)
				{
					loadedFrom = Engine.PrefsFile;
					store = File.Exists(loadedFrom) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(loadedFrom)) : new Store();
				}
				return store;
			}
		}

		internal static void Forget() { store = null; }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { int value; return Data.ints.TryGetValue(key, out value) ? value : defaultValue; }
		public static void SetInt(string key, int value) { Data.ints[key] = value; }
		public static string GetString(string key) { string value; return Data.strings.TryGetValue(key, out value) ? value : ""; }
		public static void SetString(string key, string value) { Data.strings[key] = value; }
		public static bool HasKey(string key) { return Data.ints.ContainsKey(key) || Data.strings.ContainsKey(key); }

		public static void Save()
		{
			string folder = Path.GetDirectoryName(Path.GetFullPath(Engine.PrefsFile));
			Directory.CreateDirectory(folder);
			File.WriteAllText(Engine.PrefsFile, JsonConvert.SerializeObject(Data));
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Out.WriteLine(message); }

		internal static void LogError(object message)
		{
			Engine.Errors.Add(message.ToString());
			Engine.Out.WriteLine("Error: " + message);
		}
	}

	public static class GUI
	{
		/// <summary>True in the OnGUI call after the host clicks this label.</summary>
		public static bool Button(Rect position, string text) { return Engine.guiClick == text; }
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
	}

	public static class Resources
	{
		/// <summary>Each file under dataPath/Resources/path as a TextAsset named without its extension.</summary>
		public static Object[] LoadAll(string path)
		{
			string folder = Path.Combine(Application.dataPath, "Resources", path);
			if (!Directory.Exists(folder)) return new Object[0];
			return Directory.GetFiles(folder).OrderBy(file => file, StringComparer.Ordinal)
				.Select(file => new TextAsset { name = Path.GetFileNameWithoutExtension(file), bytes = File.ReadAllBytes(file) }).ToArray<Object>();
		}
	}
}
