/*
 * Checks the menu flow: the splash delay, the bouncing goat kept in step with the play button,
 * session and page-view logging, purchase setup, the saved mute setting, the play delay, the
 * more-games link and quitting. Each test runs scenes in a HostRun and checks scene state,
 * PlayerPrefs, AudioListener and the captured output text.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void SplashLoadsTheMenuAfterAlittleOverFourSeconds()
	{
		using (var run = new HostRun().Start("splash"))
		{
			// At 240 frames the splash is still up, and two frames later the menu has loaded.
			run.Do("frames 240");
			Assert.Equal("splash", Application.loadedLevelName);
			run.Do("frames 2");
			Assert.Equal("menu", Application.loadedLevelName);
		}
	}

	[Fact]
	public void MenuBouncesTheGoatStartsAnalyticsOnceAndInitialisesPurchases()
	{
		using (var run = new HostRun().Start("menu"))
		{
			PackedSprite goat = HostRun.Get<PackedSprite>("Goat");
			UIButton play = HostRun.Get<UIButton>("PlayButton");
			// The goat and the play button swap every 30 frames: animation up goes with button
			// frame 1, and down with frame 0.
			run.Do("frames 1");
			Assert.Equal("up", goat.GetCurAnim().name);
			Assert.Equal(1, play.frame);
			run.Do("frames 30");
			Assert.Equal("down", goat.GetCurAnim().name);
			Assert.Equal(0, play.frame);
			run.Do("frames 30");
			Assert.Equal("up", goat.GetCurAnim().name);
			Assert.Equal(1, play.frame);
			// Loading the menu a second time must not start another analytics session or log
			// another main-menu page view, so each count stays at 1.
			Engine.LoadScene("menu");
			run.Do("frames 2");
			Assert.Equal(1, HostRun.Count(run.Output, "GoogleAnalyticsUnityPluginActivity.startNewSession(\"UA-00000000-1\", 20,"));
			Assert.Equal(1, HostRun.Count(run.Output, "trackPageView(\"/Main Menu\")"));
			Assert.Contains("InAppPurchasePlugin.initialize(com.unity3d.player.UnityPlayer.currentActivity)", run.Output);
		}
	}

	[Fact]
	public void SoundToggleIsSavedAndTheNextLaunchStartsMuted()
	{
		using (var run = new HostRun().Start("menu"))
		{
			// One click saves IsMute as 1, sets the volume to 0 and still plays the button sound.
			run.Do("frames 1", "click SoundButton");
			Assert.Equal(1, PlayerPrefs.GetInt("IsMute"));
			Assert.Equal(0, AudioListener.volume);
			Assert.True(HostRun.Get<Title>("Title").fx_buttons.isPlaying);

			// Restarting the menu reads the saved flag, so the volume starts at 0 and the toggle
			// shows state 1. A further click clears both.
			run.Start("menu").Do("frames 1");
			Assert.Equal(0, AudioListener.volume);
			Assert.Equal(1, HostRun.Get<UIStateToggleBtn>("SoundButton").StateNum);
			run.Do("click SoundButton");
			Assert.Equal(0, PlayerPrefs.GetInt("IsMute"));
			Assert.Equal(1, AudioListener.volume);
		}
	}

	[Fact]
	public void PlayIsIgnoredForTwentyFramesThenLoadsLoadingAndGame()
	{
		using (var run = new HostRun().Start("menu"))
		{
			// A click at frame 11 is ignored: the scene stays menu and nothing is logged. A click
			// at frame 21 loads the loading scene, which moves on to game one frame later.
			run.Do("frames 10", "click PlayButton", "frames 1");
			Assert.Equal("menu", Application.loadedLevelName);
			Assert.DoesNotContain("/Gameplay", run.Output);
			run.Do("frames 10", "click PlayButton");
			Assert.Contains("trackPageView(\"/Gameplay\")", run.Output);
			Assert.Equal("loading", Application.loadedLevelName);
			run.Do("frames 1");
			Assert.Equal("game", Application.loadedLevelName);
			run.Do("frames 2");
			Assert.Empty(Engine.Errors);
			Assert.NotNull(HostRun.Find("Goat"));
		}
	}

	[Fact]
	public void MoreGamesOpensTheLinkAndEscapeQuits()
	{
		using (var run = new HostRun().Start("menu"))
		{
			run.Do("frames 1", "click MoreGamesButton");
			Assert.Contains("trackPageView(\"/More Games\")", run.Output);
			Assert.Contains("OpenURL http://studio.example/links/market.php", run.Output);
			// Escape asks the engine to quit and ends the analytics session first.
			run.Do("press Escape");
			Assert.True(Engine.QuitRequested);
			Assert.Contains("GoogleAnalyticsUnityPluginActivity.endSession()", run.Output);
		}
	}
}
