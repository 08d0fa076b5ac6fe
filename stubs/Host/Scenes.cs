// Part of the host, the stand-in for the engine's player: builds the scenes the scripts load by name
// with only the objects the scripts look up or reference (names, tags, components, the inspector
// values they read). Art is blank: sprites have sizes only, sounds have lengths only.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds each named scene for the engine loop, which calls Build through Engine.SceneBuilder and
/// turns a false result into an ArgumentException. The first call runs MakePrefabs, which fills the
/// elements dictionary and the shield, game-over and dash-target prefabs; later scene loads reuse
/// those same prefab objects. "splash", "loading", "menu" and "game" each get a fixed set of
/// objects. Any other name whose first two characters are digits, such as "07b", gets a
/// level-design scene whose RestartLevel reloads that same name. A name like "7" or "ab" returns
/// false. Game looks up LevelLoader's prefabs in Elements by key, so renaming a prefab in
/// MakePrefabs without changing that lookup throws KeyNotFoundException when the game scene is
/// built.
/// </summary>
public static class Scenes
{
	static Dictionary<string, GameObject> elements;
	static GameObject shield, gameOver, dashTarget;

	/// <summary>The prefabs LevelLoader maps by name, which a designer places in a level-design scene.</summary>
	public static IDictionary<string, GameObject> Elements { get { return elements; } }

	public static bool Build(string name)
	{
		if (elements == null) MakePrefabs();
		switch (name)
		{
			case "splash": Camera(0); Add<Splash>(Obj("Splash", 0, 0)); return true;
			case "loading": Camera(0); Add<Loading>(Obj("Loading", 0, 0)); return true;
			case "menu": Menu(); return true;
			case "game": Game(); return true;
		}
		if (name.Length < 2 || !char.IsDigit(name[0]) || !char.IsDigit(name[1])) return false;
		LevelDesign(name);
		return true;
	}

	static void Menu()
	{
		Camera(0);
		GameObject titleObject = Obj("Title", 0, 0);
		Title title = Add<Title>(titleObject);
		title.fx_buttons = Sound(titleObject, Clip("fx_buttons", 0.3f));
		title.fx_play_button = Sound(titleObject, Clip("fx_play_button", 0.5f));
		Sprite(Obj("Goat", 0, -100), 40, 40);
		Button(Obj("PlayButton", 0, -160), title, "Play");
		Button(Obj("MoreGamesButton", 0, -200), title, "MoreGames");
		Add<UIStateToggleBtn>(Obj("SoundButton", 120, 200));
		Analytics();
		Add<InAppPurchase>(Obj("InAppPurchase", 0, 0));
	}

	static void Game()
	{
		Add<CameraFollowGoat>(Camera(200));
		Goat();
		Add<OutOfBoundsDestroyable>(Ground());
		Obj("GroundScoreReference", 0, 0);
		Add<SpriteManager>(Obj("SpriteManager", 0, 0));
		LevelLoader loader = Add<LevelLoader>(Obj("LevelLoader", 0, 0));
		IDictionary<string, GameObject> p = Elements;
		loader.platformSolid = p["Platform_Solid"]; loader.movablePlatform = p["Movable_Platform"];
		loader.treeSpring = p["TreeSpring"]; loader.netSpring = p["NetSpring"];
		loader.rocket = p["Rocket"]; loader.eagleRocket = p["EagleRocket"];
		loader.shieldIcon = p["Shield_Icon"]; loader.breakablePlatform = p["Breakable_Platform"];
		loader.vulture = p["Vulture"]; loader.cloud = p["Cloud"]; loader.spiderPrefab = p["Spider"];
		loader.rocketBox = p["RocketBox"]; loader.eagleBox = p["EagleBox"]; loader.shieldIconBox = p["Shield_IconBox"];
		loader.vultureFeathers = p["VultureFeathers"]; loader.spiderBloodPrefab = p["SpiderBlood"];
		loader.dashTargetPrefab = dashTarget;
		loader.gameOverPrefab = gameOver;

		Transform hud = Obj("HUD_Camera", 0, 0).transform;
		Add<Score>(Obj("Score", 0, 0, hud));
		Add<SpriteText>(Obj("ScoreLabel", 0, 0, hud));
		GameObject pause = Obj("PauseButton", 0, 0, hud);
		Add<UIStateToggleBtn>(pause);
		Add<PauseButton>(pause);
		Paused paused = Add<Paused>(Obj("Paused", 0, 0, hud));
		Sprite(Obj("PauseBackground", 0, 0, hud), 320, 480);
		Add<SpriteText>(Obj("PausedLabel", 0, 60, hud)).Text = "PAUSED";
		Button(Obj("Menu", 0, -40, hud), paused, "GoToMenu");
		Add<UIStateToggleBtn>(Obj("SoundButton", 0, -100, hud));
		Sprite(Obj("ProgBar", 0, 0, hud), 10, 100);
		GameObject star = Obj("ProgStar", 0, 0, hud);
		Sprite(star, 16, 16);
		Add<ProgStar>(star);
		Sound(star, Clip("new_high_score", 1));
		Add<SpriteText>(Obj("HighScoreLabel", 0, 0, hud));
		Sprite(Obj("NewHighScoreEffects", 0, 0, hud), 200, 200);
		Add<SpriteText>(Obj("NewHighScoreLabel", 0, 40, hud)).Text = "NEW HIGH SCORE";
		GameObject tutorial = Obj("Tutorial", 0, 0, hud);
		Sprite(tutorial, 60, 60, "tilt").PlayAnim("tilt");
		Add<SpriteAnimPause>(tutorial);
		Add<TutorialController>(tutorial).scoreLimit = 300;
		Add<SpriteText>(Obj("Tutorial_Tilt_text", 0, 40, tutorial.transform)).Text = "TILT TO MOVE";

		Add<Background>(BackgroundCamera("BackgroundCamera", 200)).background = Tile("Background", 4);
		Add<BackgroundUpper>(BackgroundCamera("BackgroundUpperCamera", 200)).background = Tile("BackgroundUpper", 4);
		Add<Background_03>(BackgroundCamera("BackgroundCamera_03", -284.65f)).background = Tile("Background_03", 3);
		Add<Background_04>(BackgroundCamera("BackgroundCamera_04", -284.65f)).background = Tile("Background_04", 3);
		Obj("GameOverCamera", 0, 0);
		Sprite(Obj("FadeInBackground", 0, 200), 320, 480);
		Add<RatingDialog>(Obj("AlertDialogPlugin", 0, 0));
		Analytics();
	}

	static void LevelDesign(string name)
	{
		Add<CameraFollowGoat>(Camera(200));
		Goat();
		Ground();
		Obj("GroundScoreReference", 0, 0);
		Add<Score>(Obj("Score", 0, 0));
		Add<CreateLevelButton>(Obj("CreateLevelButton", 0, 0));
		GameObject restart = Obj("Restart", 0, 600);
		Box(restart, 320, 40, true);
		Add<RestartLevel>(restart).level = name;
		GameObject projectile = Obj("Projectile", 100, 60);
		Add<Projectile>(projectile).speed = 300;
		Add<Renderer>(projectile);
		Box(projectile, 6, 12, false);
		Add<Rigidbody>(projectile);
	}

	static GameObject Camera(float y)
	{
		GameObject camera = Obj("Main Camera", 0, y, null, "MainCamera");
		camera.transform.position = new Vector3(0, y, -10);
		Add<Camera>(camera);
		return camera;
	}

	static void Goat()
	{
		GameObject goat = Obj("Goat", 0, 40, null, "Player");
		Sprite(goat, 40, 40);
		Box(goat, 30, 40, false);
		Add<Rigidbody>(goat);
		Sound(goat);
		Add<AccelerometerController>(goat);
		Goat script = Add<Goat>(goat);
		script.shieldPrefab = shield;
		script.shieldTime = 10;
		script.fx_expressions = Clips("fx_expression", 2);
		script.fx_shep_audio = Clips("fx_step", 12);
		script.fx_die = Clip("fx_die", 1.5f);
		script.fx_dash = Clips("fx_dash", 2);
		script.fx_dash_hit = Clips("fx_dash_hit", 2);
	}

	static GameObject Ground()
	{
		GameObject ground = Obj("Ground", 0, 0, null, "Ground");
		Sprite(ground, 320, 40);
		Box(ground, 320, 40, false);
		return ground;
	}

	static void Analytics()
	{
		GoogleAnalytics analytics = Add<GoogleAnalytics>(Obj("GoogleAnalytics", 0, 0));
		analytics.AnalyticsID = "UA-00000000-1";
		analytics.Interval = 20;
	}

	static GameObject BackgroundCamera(string name, float y)
	{
		GameObject camera = Obj(name, 0, y);
		Add<SpriteManager>(Obj("BackgroundSpriteManager", 0, y, camera.transform));
		return camera;
	}

	static GameObject Tile(string name, int artworks)
	{
		GameObject tile = Engine.Prefab(name + "Tile");
		Sprite(tile, 320, 480, Enumerable.Range(0, artworks).Select(i => name + "_art" + i).ToArray());
		return tile;
	}

	static void MakePrefabs()
	{
		elements = new Dictionary<string, GameObject>();
		Platform("Platform_Solid", "Platform", 60, 15);
		Movable_Platform mover = Add<Movable_Platform>(Platform("Movable_Platform", "Platform", 60, 15, "horizontal", "vertical"));
		mover.fx_back = Clip("fx_back", 1); mover.fx_foward = Clip("fx_foward", 1); mover.fx_click = Clip("fx_click", 0.2f);
		Platform("TreeSpring", "TreeSpring", 40, 20, "Boing").GetComponent<Platform>().fx_sound = Clips("fx_boing", 1);
		Platform("NetSpring", "NetSpring", 40, 20, "NetBoing").GetComponent<Platform>().fx_sound = Clips("fx_net", 1);
		Add<Cloud>(Element("Cloud", "Cloud", 60, 20, true, "explode")).fx_sound = Clips("fx_cloud", 1);
		Add<BreakablePlatform>(Element("Breakable_Platform", "BreakablePlatform", 60, 15, true, "break")).fx_break = Clips("fx_break", 2);
		Rocket("Rocket", "Rocket", "RocketBox");
		Rocket("EagleRocket", "Eagle", "EagleBox");
		Add<Shield_Icon>(Element("Shield_Icon", "ShieldIcon", 30, 30, true));
		GameObject vulture = Element("Vulture", "Vulture", 40, 30, false, "horizontal", "vertical", "die");
		Add<Vulture>(vulture).fx_die = Clips("fx_vulture_die", 1);
		MovableEntity flight = Add<MovableEntity>(vulture);
		flight.doHorizontalFlip = true;
		Add<TargetLock>(vulture).positionAdjust = new Vector3(0, 20, 0);
		GameObject spider = Element("Spider", "Spider", 30, 30, false, "walk", "bump");
		Add<Spider>(spider).fx_die = Clips("fx_spider_die", 1);
		Add<TargetLock>(spider).positionAdjust = new Vector3(0, 20, 0);
		foreach (string box in new[] { "RocketBox", "EagleBox", "Shield_IconBox", "VultureFeathers", "SpiderBlood" })
		{
			GameObject prefab = Engine.Prefab(box);
			prefab.tag = "ExplodeBox";
			Sound(prefab);
			Add<BoxExplode>(prefab).fx_onHit = Clip("fx_" + box, 0.5f);
			for (int i = 1; i <= 3; i++) Sprite(Child(prefab, "Piece_0" + i, 0), 10, 10);
			elements[box] = prefab;
		}
		dashTarget = Engine.Prefab("DashTarget");
		Sprite(dashTarget, 30, 30);
		Add<DashTarget>(dashTarget);
		shield = Engine.Prefab("Shield");
		Sprite(shield, 50, 50);
		Sound(shield);
		Shield shieldScript = Add<Shield>(shield);
		shieldScript.fx_on = Clip("fx_shield_on", 1);
		shieldScript.fx_off = Clip("fx_shield_off", 0.5f);
		gameOver = Engine.Prefab("GameOver");
		Add<GameOver>(gameOver);
		Sprite(Child(gameOver, "Background", 0), 300, 400);
		foreach (string button in new[] { "Retry", "Menu", "Twitter", "Facebook" })
			Add<UIButton>(Child(gameOver, button, -150)).methodToInvoke = button;
		Add<UITextField>(Child(gameOver, "NameTextField", 60));
		Add<SpriteText>(Child(gameOver, "ScoreLabel", 120));
		Add<SpriteText>(Child(gameOver, "HighScore", 90));
		Add<SpriteManager>(Child(gameOver, "GUI_SpriteManager", 0));
	}

	static GameObject Platform(string name, string tag, float width, float height, params string[] animations)
	{
		GameObject platform = Element(name, tag, width, height, true, animations);
		Add<Platform>(platform).fx_sound = new AudioClip[0];
		return platform;
	}

	static void Rocket(string name, string tag, string box)
	{
		GameObject rocket = Element(name, tag, 20, 50, true, "static", "fly");
		Add<AccelerometerController>(rocket);
		Rocket script = Add<Rocket>(rocket);
		script.boxName = box;
		script.fx_flying = Clip("fx_flying", 3);
		Child(rocket, "AttachPoint", -10);
	}

	/// <summary>A level element: sprite, collider, sound, and the band test that hands it back to the pool.</summary>
	static GameObject Element(string name, string tag, float width, float height, bool trigger, params string[] animations)
	{
		GameObject element = Engine.Prefab(name);
		element.tag = tag;
		Sprite(element, width, height, animations);
		Box(element, width, height, trigger);
		Sound(element);
		Add<OutOfBoundsDestroyable>(element);
		elements[name] = element;
		return element;
	}

	static GameObject Child(GameObject prefab, string name, float y)
	{
		GameObject child = Engine.Prefab(name);
		child.transform.parent = prefab.transform;
		child.transform.position = new Vector3(0, y, 0);
		return child;
	}

	static GameObject Obj(string name, float x, float y, Transform parent = null, string tag = null)
	{
		var go = new GameObject(name);
		if (tag != null) go.tag = tag;
		go.transform.parent = parent;
		go.transform.position = new Vector3(x, y, 0);
		return go;
	}

	static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

	static PackedSprite Sprite(GameObject go, float width, float height, params string[] animations)
	{
		PackedSprite sprite = Add<PackedSprite>(go);
		sprite.width = width;
		sprite.height = height;
		sprite.animations = animations;
		return sprite;
	}

	static void Box(GameObject go, float width, float height, bool trigger)
	{
		BoxCollider box = Add<BoxCollider>(go);
		box.size = new Vector3(width, height, 10);
		box.isTrigger = trigger;
	}

	static AudioSource Sound(GameObject go, AudioClip clip = null)
	{
		AudioSource source = Add<AudioSource>(go);
		source.clip = clip;
		return source;
	}

	static void Button(GameObject go, MonoBehaviour script, string method)
	{
		UIButton button = Add<UIButton>(go);
		button.scriptWithMethodToInvoke = script;
		button.methodToInvoke = method;
	}

	static AudioClip Clip(string name, float length) { return new AudioClip(name, length); }

	static AudioClip[] Clips(string name, int count)
	{
		return Enumerable.Range(1, count).Select(i => Clip(name + "_" + i, 0.4f)).ToArray();
	}
}
