using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
	static Transform Goat { get { return HostRun.Find("Goat").transform; } }
	static Goat GoatScript { get { return HostRun.Get<Goat>("Goat"); } }

	/// <summary>The game on a chunk of its own in bucket 00, which LevelLoader plays before any other.</summary>
	static HostRun Game(params string[] places)
	{
		return new HostRun().Chunk("00_test", places).Start("game");
	}

	/// <summary>Runs frames until the condition holds; false if it never does within the limit.</summary>
	static bool Until(HostRun run, Func<bool> condition, int limit = 600)
	{
		for (int i = 0; i < limit; i++)
		{
			if (condition()) return true;
			run.Do("frames 1");
		}
		return condition();
	}

	/// <summary>How high the goat rises from its next bounce.</summary>
	static float Rebound(HostRun run)
	{
		Until(run, () => GoatScript.ySpeed <= 0);
		Until(run, () => GoatScript.ySpeed > 0);
		float from = Goat.position.y, peak = from;
		while (GoatScript.ySpeed > 0) { run.Do("frames 1"); peak = Math.Max(peak, Goat.position.y); }
		return peak - from;
	}

	[Fact]
	public void StartOfPlayReadsTheChunksFillsThePoolsSpawnsAndFadesIn()
	{
		using (var run = new HostRun())
		{
			run.Start("menu").Do("frames 1", "click SoundButton");
			run.Start("game").Do("frames 1");
			LevelLoader loader = HostRun.Get<LevelLoader>("LevelLoader");
			var levels = HostRun.Field<IList<IList<Block>>>(loader, "levels");
			Assert.Equal(new[] { 0, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }, levels.Select(bucket => bucket.Count));
			Assert.Equal(8, loader.buffer["Cloud"].Count);
			Assert.True(loader.buffer["Platform_Solid"].Count < 15);
			Assert.Contains(UnityEngine.Object.FindSceneObjectsOfType(typeof(GameObject)), o => o.name == "Platform_Solid(Clone)");
			Assert.True(HostRun.Find("HUD_Camera").active);
			Assert.Equal(0, AudioListener.volume);
			PackedSprite fade = HostRun.Get<PackedSprite>("FadeInBackground");
			run.Do("frames 60");
			Assert.InRange(fade.color.a, 0.1f, 0.3f);
			run.Do("frames 20");
			Assert.Null(HostRun.Get<PackedSprite>("FadeInBackground"));
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void GoatRestsThenBouncesUpThroughPlatformsWithTheLandingSoundSequence()
	{
		using (var run = new HostRun().Start("game"))
		{
			run.Do("frames 49");
			Assert.Equal(40, Goat.position.y);
			Assert.Equal("sleep", HostRun.Get<PackedSprite>("Goat").GetCurAnim().name);
			run.Do("frames 5");
			Assert.True(Goat.position.y > 40);
			Assert.Equal("up", HostRun.Get<PackedSprite>("Goat").GetCurAnim().name);
			var clips = new List<string>();
			for (int i = 0; i < 400; i++)
			{
				run.Do("frames 1");
				AudioClip clip = Goat.GetComponent<AudioSource>().clip;
				if (clip != null && clip.name.StartsWith("fx_step") && (clips.Count == 0 || clips.Last() != clip.name)) clips.Add(clip.name);
			}
			Assert.True(Goat.position.y > 300, "climbed the column: " + Goat.position.y);
			Assert.Equal(new[] { "fx_step_1", "fx_step_2", "fx_step_3" }, clips.Take(3));
		}
	}

	[Fact]
	public void TiltAndArrowsSteerAndTurnTheGoatAndItWrapsAtTheSides()
	{
		using (var run = new HostRun().Start("game"))
		{
			run.Do("frames 50", "tilt 0 -0.5 0", "frames 30");
			Assert.True(Goat.position.x > 20);
			Assert.True(Goat.localScale.x > 0);
			run.Do("tilt 0 0.5 0", "frames 60");
			Assert.True(Goat.localScale.x < 0);
			Assert.True(Goat.position.x < 0);
			run.Do("tilt 0 0 0", "frames 30", "hold RightArrow");
			Assert.True(Until(run, () => Goat.position.x > 150, 400));
			Assert.True(Until(run, () => Goat.position.x < -150, 60), "wrapped round: " + Goat.position.x);
			Assert.True(Goat.localScale.x > 0);
		}
	}

	[Fact]
	public void SpringsBounceHigherThanPlatformsAndNetSpringsHigherStill()
	{
		float ground, tree, net;
		using (var run = Game("place TreeSpring 0 70"))
		{
			ground = Rebound(run);
			tree = Rebound(run);
			Assert.Equal("Boing", HostRun.Get<PackedSprite>("TreeSpring(Clone)").GetCurAnim().name);
		}
		using (var run = Game("place NetSpring 0 70"))
		{
			Rebound(run);
			net = Rebound(run);
			Assert.Equal("NetBoing", HostRun.Get<PackedSprite>("NetSpring(Clone)").GetCurAnim().name);
		}
		Assert.InRange(ground, 75, 85);
		Assert.InRange(tree / ground, 1.8f, 2.3f);
		Assert.InRange(net / ground, 3.6f, 4.5f);
	}
}
