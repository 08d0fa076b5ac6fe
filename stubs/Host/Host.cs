// The host: stand-in for the engine's player program. It loads a scene (splash by default), steps
// frames of 1/60 s and reads typed commands from standard input, one a line:
//   frames N | press KEY | hold KEY | release KEY | tap | tilt X Y Z | click NAME | type NAME TEXT
//   gui LABEL | send OBJECT METHOD [ARG] | place PREFAB X Y | background on|off | purchase ID PAYLOAD
//   look | quit
// press, tap, click and gui are the player's input: each takes one frame.
// Options: --prefs FILE (where PlayerPrefs are kept), --data DIR (the Assets folder).
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Host
{
	public static int Main(string[] args)
	{
		string scene = "splash";
		string prefs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".goat-host", "PlayerPrefs.json");
		string data = null;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--prefs") prefs = args[++i];
			else if (args[i] == "--data") data = args[++i];
			else scene = args[i];
		}
		Start(scene, prefs, data ?? AssetsFolder());
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null) Do(line);
		return 0;
	}

	public static void Start(string scene, string prefsFile, string dataPath)
	{
		Engine.PrefsFile = prefsFile;
		Application.dataPath = dataPath;
		Engine.SceneBuilder = Scenes.Build;
		Engine.LoadScene(scene);
		Engine.Out.WriteLine("scene " + scene);
	}

	/// <summary>The repo's Assets folder, found upward from the program.</summary>
	public static string AssetsFolder()
	{
		for (DirectoryInfo dir = new DirectoryInfo(Path.GetDirectoryName(typeof(Host).Assembly.Location)); dir != null; dir = dir.Parent)
			if (File.Exists(Path.Combine(dir.FullName, "Game.csproj"))) return Path.Combine(dir.FullName, "Assets");
		return Path.GetFullPath("Assets");
	}

	public static void Do(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) return;
		string rest = words.Length > 1 ? line.Trim().Substring(words[0].Length).Trim() : "";
		string scene = Application.loadedLevelName;
		try
		{
			switch (words[0])
			{
				case "frames": Frames(int.Parse(words[1])); break;
				case "press": Engine.Press(Key(words[1])); Frames(1); break;
				case "hold": Engine.Hold(Key(words[1])); break;
				case "release": Engine.Release(Key(words[1])); break;
				case "tap": Engine.Tap(); Frames(1); break;
				case "tilt": Input.acceleration = new Vector3(float.Parse(words[1]), float.Parse(words[2]), float.Parse(words[3])); break;
				case "click": Click(Find(rest)); Frames(1); break;
				case "type": Find(words[1]).GetComponent<UITextField>().Text = rest.Substring(words[1].Length).Trim(); break;
				case "gui": Engine.ClickGui(rest); Frames(1); break;
				case "send": Find(words[1]).SendMessage(words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null); break;
				case "place": Place(words[1], float.Parse(words[2]), float.Parse(words[3])); break;
				case "background": Engine.Pause(words[1] == "on"); break;
				case "purchase": InAppPurchaseFacade.Instance.RequestPurchase(words[1], words.Length > 2 ? words[2] : ""); break;
				case "look": Look(); break;
				case "quit": Engine.Quit(); break;
				default: Engine.Out.WriteLine("unknown command: " + words[0]); break;
			}
		}
		catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is NullReferenceException)
		{
			Engine.Out.WriteLine("cannot " + line.Trim() + ": " + e.Message);
		}
		if (Application.loadedLevelName != scene) Engine.Out.WriteLine("scene " + Application.loadedLevelName);
	}

	static void Frames(int count)
	{
		for (int i = 0; i < count && !Engine.QuitRequested; i++) Engine.Step();
	}

	static KeyCode Key(string name) { return (KeyCode) Enum.Parse(typeof(KeyCode), name, true); }

	static GameObject Find(string name)
	{
		GameObject go = GameObject.Find(name);
		if (go == null) throw new ArgumentException("no active object " + name);
		return go;
	}

	static void Click(GameObject go)
	{
		UIButton button = go.GetComponent<UIButton>();
		UIStateToggleBtn toggle = go.GetComponent<UIStateToggleBtn>();
		if (button != null) Engine.Call(button.scriptWithMethodToInvoke, button.methodToInvoke);
		else if (toggle != null) toggle.ToggleState();
		else throw new ArgumentException(go.name + " is not a button");
	}

	/// <summary>Puts a level element into the scene as a designer would: under the prefab's own name.</summary>
	static void Place(string prefab, float x, float y)
	{
		GameObject element;
		if (!Scenes.Elements.TryGetValue(prefab, out element)) throw new ArgumentException("no prefab " + prefab);
		GameObject placed = (GameObject) UnityEngine.Object.Instantiate(element, new Vector3(x, y, 0), Quaternion.identity);
		placed.name = prefab;
	}

	/// <summary>Each active object: name, position, animation, text, toggle state.</summary>
	static void Look()
	{
		foreach (GameObject go in UnityEngine.Object.FindSceneObjectsOfType(typeof(GameObject)).Cast<GameObject>())
		{
			string line = go.name + " " + go.transform.position;
			PackedSprite sprite = go.GetComponent<PackedSprite>();
			if (sprite != null && sprite.GetCurAnim() != null) line += " anim=" + sprite.GetCurAnim().name + (sprite.paused ? " (paused)" : "");
			SpriteText label = go.GetComponent<SpriteText>();
			UITextField field = go.GetComponent<UITextField>();
			if (label != null || field != null) line += " text=\"" + (label != null ? label.Text : field.Text) + "\"";
			UIStateToggleBtn toggle = go.GetComponent<UIStateToggleBtn>();
			if (toggle != null) line += " state=" + toggle.StateNum;
			UIButton button = go.GetComponent<UIButton>();
			if (button != null) line += " frame=" + button.frame;
			Engine.Out.WriteLine("  " + line);
		}
	}
}
