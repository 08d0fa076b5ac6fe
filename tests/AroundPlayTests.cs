/*
 * Drives the game through HostRun's text commands (frames, click, press, hold, type, send,
 * background, purchase, quit) and checks scene objects, PlayerPrefs and the lines the plugin
 * facades print, covering pausing, dying, the game-over panel, the saved score table, the rating
 * prompt, analytics sessions and purchases. GameOver builds a small test level, launches "game"
 * and waits for the panel. Panel and Table then read that panel and the "Normal" list stored under
 * the "Scores" preference.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class AroundPlayTests
{

	/// <summary>A game whose goat meets a spider from below, dies and falls to the Game Over panel.</summary>
	static HostRun GameOver(HostRun run)
	{
		// Chunk writes level "00_test" with a spider at (0, 100) and a solid platform at (-130,
		// 600), and Start launches "game" on it. Until gives up after its default 600 frames, so a
		// panel that never appears fails this assertion rather than hanging the test.
		run.Chunk("00_test", "place Spider 0 100", "place Platform_Solid -130 600").Start("game");
		Assert.True(run.Until(() => HostRun.Find("GameOver(Clone)") != null));
		return run;
	}

	/// <summary>
	/// Find skips inactive objects and returns null when none matches, so this property throws
	/// unless a GameOver panel is live.
	/// </summary>
	static Transform Panel { get { return HostRun.Find("GameOver(Clone)").transform; } }

	static ArrayList Table()
	{
		// The decoder gives numbers back as double, so callers cast entries with (int)(double). If
		// "Scores" is unset or has no "Normal" key, this cast or the indexing fails.
		return (ArrayList) ((Hashtable) Procurios.Public.JSON.JsonDecode(PlayerPrefs.GetString("Scores")))["Normal"];
	}

	[Fact]
	public void PauseButtonPausesAndResumesAndThePanelTogglesSoundAndGoesToTheMenu()
	{
		using (var run = new HostRun().Start("game"))
		{
			// Sixty frames let the scene settle before the pause button is clicked.
			run.Do("frames 60", "click PauseButton");
			Assert.Equal(0, Time.timeScale);
			Assert.True(HostRun.Find("PauseBackground").active && HostRun.Find("PausedLabel").active);
			Assert.Equal(0, AudioListener.volume);
			run.Do("click SoundButton");
			Assert.Equal(1, PlayerPrefs.GetInt("IsMute"));
			run.Do("click PauseButton");
			Assert.Equal(1, Time.timeScale);
			Assert.Null(HostRun.Find("PauseBackground"));
			// With IsMute set to 1, resuming leaves the volume at 0 instead of restoring it.
			Assert.Equal(0, AudioListener.volume);
			run.Do("press Escape");
			Assert.Equal(0, Time.timeScale);
			run.Do("press Escape");
			Assert.Equal(1, Time.timeScale);
			// Going to the background pauses after one frame and leaves the pause button in its
			// second state (StateNum 1).
			run.Do("background on", "frames 1");
			Assert.Equal(0, Time.timeScale);
			Assert.Equal(1, HostRun.Get<UIStateToggleBtn>("PauseButton").StateNum);
			run.Do("click Menu", "frames 1");
			Assert.Equal("menu", Application.loadedLevelName);
		}
	}

	[Fact]
	public void FallingBelowTheViewKillsTheGoatAndTheCameraStopsOverTheGameOverPanel()
	{
		using (var run = new HostRun().Chunk("00_test", "place NetSpring 0 70", "place Platform_Solid -130 900"))
		{
			run.Start("game").Do("frames 1");
			GameObject hud = HostRun.Find("HUD_Camera");
			// After 140 frames in all, RightArrow is held for 60 frames so that the goat leaves
			// the platform and falls below the view.
			run.Do("frames 139", "hold RightArrow", "frames 60", "release RightArrow");
			Assert.True(run.Until(() => HostRun.Get<Goat>("Goat").IsDead));
			Assert.Equal("die", HostRun.Get<PackedSprite>("Goat").GetCurAnim().name);
			Assert.Equal("fx_die", HostRun.Get<AudioSource>("Goat").clip.name);
			Assert.Contains("\"Die\", \"Level_00_test\"", run.Output);
			Assert.False(hud.active);
			Transform camera = HostRun.Find("Main Camera").transform;
			run.Do("frames 200");
			// The precision argument compares the two values rounded to 3 decimals: the camera
			// stops 20 units above the panel.
			Assert.Equal(Panel.position.y + 20, camera.position.y, 3);
			Assert.Equal(camera.position, HostRun.Find("GameOverCamera").transform.position);
			int score = HostRun.Get<Score>("Score").MyScore;
			Assert.Equal(score.ToString(), Panel.Find("ScoreLabel").GetComponent<SpriteText>().Text);
			Assert.Equal(score.ToString(), Panel.Find("HighScore").GetComponent<SpriteText>().Text);
			Assert.Equal("Goat", Panel.Find("NameTextField").GetComponent<UITextField>().Text);
			Assert.True(Panel.Find("Retry").gameObject.active);
			Assert.False(Panel.Find("Twitter").gameObject.active);
			// Screen sleep stays off right after game over and becomes 60 only after 800 more
			// frames.
			Assert.Equal(0, Screen.sleepTimeout);
			run.Do("frames 800");
			Assert.Equal(60, Screen.sleepTimeout);
		}
	}

	[Fact]
	public void RetryAndMenuSaveTheScoreWithTheTypedNameIntoTheTableThatOutlivesTheHost()
	{
		using (var run = new HostRun())
		{
			// Retry loads "loading" and saves the typed name as the table's first entry. The score
			// printed in the analytics call must match the stored score.
			GameOver(run).Do("type NameTextField Ann", "click Retry");
			Assert.Equal("loading", Application.loadedLevelName);
			Assert.Equal("Ann", ((Hashtable) Table()[0])["Name"]);
			Assert.Contains("\"Score\", \"" + (int) (double) ((Hashtable) Table()[0])["Score"] + "\"", run.Output);
			// A second game over pre-fills the name field with the saved name.
			GameOver(run).Do("frames 1");
			Assert.Equal("Ann", Panel.Find("NameTextField").GetComponent<UITextField>().Text);
			run.Do("click Menu");
			Assert.Equal("menu", Application.loadedLevelName);
			run.Start("menu");
			// Two entries, one saved by Retry and one by Menu. The table and the player name are
			// read after a fresh launch of "menu".
			Assert.Equal(2, Table().Count);
			Assert.Equal("Ann", PlayerPrefs.GetString("PlayerName"));
		}
	}

	[Fact]
	public void TheTableKeepsTheBestTenBestFirstWithTiesAfter()
	{
		using (var run = new HostRun())
		{
			GameOver(run);
			int mine = HostRun.Get<Score>("Score").MyScore;
			var table = new ArrayList();
			// Ten old entries run from mine+700 down to mine-2. The new score equals mine+0, so it
			// goes after that tie, and mine-2 drops out. This gives ... 0, 0, -1, with names Old,
			// New, Old from index 7.
			foreach (int score in new[] { 700, 600, 500, 400, 300, 200, 100, 0, -1, -2 }.Select(n => mine + n))
				table.Add(new Hashtable { { "Name", "Old" }, { "Score", score } });
			PlayerPrefs.SetString("Scores", Procurios.Public.JSON.JsonEncode(new Hashtable { { "Normal", table } }));
			run.Do("type NameTextField New", "click Menu");
			Assert.Equal(10, Table().Count);
			Assert.Equal(new[] { 700, 600, 500, 400, 300, 200, 100, 0, 0, -1 }.Select(n => mine + n), Table().Cast<Hashtable>().Select(e => (int) (double) e["Score"]));
			Assert.Equal(new[] { "Old", "New", "Old" }, Table().Cast<Hashtable>().Skip(7).Select(e => e["Name"]));
		}
	}

	[Fact]
	public void FacebookSharesTheScore()
	{
		using (var run = new HostRun())
		{
			GameOver(run).Do("click Facebook");
			int score = HostRun.Get<Score>("Score").MyScore;
			Assert.Contains("trackPageView(\"/Facebook\")", run.Output);
			Assert.Contains("FacebookPlugin.show(\"YOUR_FACEBOOK_APP_ID\", \"links.example/go-go-goat\", \"https://images.example/GoGoGoat/Icon.png\", \"Go-Go-Goat! FREE Android Game\", \"I climbed up to " + score + " points! Beat that!\", com.unity3d.player.UnityPlayer.currentActivity)", run.Output);
		}
	}

	[Fact]
	public void TheFifthGameOverAsksForARatingAndTheAnswerIsKept()
	{
		using (var run = new HostRun())
		{
			run.Start("menu");
			// Saving before GameOver's relaunch keeps the value, since Start reads PlayerPrefs
			// anew. The next two game overs bring it to 4 and then 5, and only the fifth prompts.
			PlayerPrefs.SetInt("LaunchedGameTimes", 3);
			PlayerPrefs.Save();
			GameOver(run);
			Assert.DoesNotContain("showDialog", run.Output);
			GameOver(run);
			Assert.Contains("AlertDialogPlugin.showDialog(\"Congratulations!!!\", \"Rate 5 Stars for FREE updates!\", com.unity3d.player.UnityPlayer.currentActivity)", run.Output);
			// Answering NO prints the rating event and sets Rated to 1.
			run.Do("send AlertDialogPlugin OnClick NO");
			Assert.Contains("trackEvent(\"Endless Gameplay Mode\", \"Rating\", \"NO\", 1)", run.Output);
			Assert.Equal(1, PlayerPrefs.GetInt("Rated"));
		}
	}

	[Fact]
	public void RatingIsAskedOnTheFifthOnceAndEveryTenthUntilAnsweredYesOrNo()
	{
		using (var run = new HostRun().Start("game"))
		{
			RatingDialog dialog = HostRun.Get<RatingDialog>("AlertDialogPlugin");
			// Calls the check 25 times directly and collects each call that printed a new
			// showDialog: the fifth, then the tenth and the twentieth.
			var asked = Enumerable.Range(1, 25).Where(n =>
			{
				int before = HostRun.Count(run.Output, "showDialog");
				dialog.CheckToShowRateDialog();
				return HostRun.Count(run.Output, "showDialog") > before;
			}).ToList();
			Assert.Equal(new[] { 5, 10, 20 }, asked);
			// LATER keeps Rated at 0. After YES, ten more checks print no dialog, so the count
			// stays at 3.
			run.Do("send AlertDialogPlugin OnClick LATER");
			Assert.Equal(0, PlayerPrefs.GetInt("Rated"));
			run.Do("send AlertDialogPlugin OnClick YES");
			for (int i = 0; i < 10; i++) dialog.CheckToShowRateDialog();
			Assert.Equal(3, HostRun.Count(run.Output, "showDialog"));
			Assert.Equal(5, PlayerPrefs.GetInt("LaunchedGameTimes"));
		}
	}

	[Fact]
	public void AnalyticsSessionEndsInTheBackgroundRestartsOnReturnAndEndsOnQuit()
	{
		using (var run = new HostRun().Start("menu"))
		{
			// The menu gets 25 frames before PlayButton is clicked, then 60 frames of play pass
			// before the app goes to the background.
			run.Do("frames 25", "click PlayButton", "frames 60", "background on");
			string output = run.Output;
			int score = HostRun.Get<Score>("Score").MyScore;
			Assert.Contains("trackEvent(\"Endless Gameplay Mode\", \"Score\", \"" + score + "\", 1)", output);
			// Only lines starting with "[java]" are plugin calls, and the last one must end the
			// session.
			Assert.EndsWith("endSession()", output.Split('\n').Where(l => l.StartsWith("[java]")).Last().Trim());
			run.Do("background off");
			// Returning from the background starts a second session, and quitting ends it, giving
			// two endSession calls in all.
			Assert.Equal(2, HostRun.Count(run.Output, "startNewSession"));
			run.Do("quit");
			Assert.Equal(2, HostRun.Count(run.Output, "endSession()"));
		}
	}

	[Fact]
	public void PurchaseRequestsReachThePluginWhichAnswersUnpaid()
	{
		using (var run = new HostRun().Start("menu"))
		{
			// One frame after the menu starts, the purchase command must reach the plugin, and the
			// plugin answers that the item is unpaid.
			run.Do("frames 1", "purchase extra_lives token-1");
			Assert.Contains("InAppPurchasePlugin.requestPurchase(\"extra_lives\", \"token-1\")", run.Output);
			Assert.Contains("purchase extra_lives: unpaid", run.Output);
		}
	}
}
