/*
 * Plays the game scene and checks its rules: loading chunks and pools, bouncing and steering,
 * springs, breakable and moving elements, rockets, shields, enemies, dash, chunk streaming, score
 * counting, camera and background recycling, the high-score star, and tutorial pause. Tests either
 * start game with its default chunks or use Game to put a private chunk in bucket 00. They then
 * step frames, wait with Until and read components or private fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
	/// <summary>
	/// Each access looks the goat up again, so it follows the current scene after a reload.
	/// </summary>
	static Transform Goat { get { return HostRun.Find("Goat").transform; } }
	static Goat GoatScript { get { return HostRun.Get<Goat>("Goat"); } }

	/// <summary>The game on a chunk of its own in bucket 00, which LevelLoader plays before any other.</summary>
	static HostRun Game(params string[] places)
	{
		// One frame is stepped so the chunk has been placed before the test looks at it.
		return new HostRun().Chunk("00_test", places).Start("game").Do("frames 1");
	}

	/// <summary>How high the goat rises from its next bounce.</summary>
	static float Rebound(HostRun run)
	{
		run.Until(() => GoatScript.ySpeed <= 0);
		run.Until(() => GoatScript.ySpeed > 0);
		float from = Goat.position.y, peak = from;
		while (GoatScript.ySpeed > 0) { run.Do("frames 1"); peak = Math.Max(peak, Goat.position.y); }
		return peak - from;
	}

	[Fact]
	public void StartOfPlayReadsTheChunksFillsThePoolsSpawnsAndFadesIn()
	{
		using (var run = new HostRun())
		{
			// Muting in the menu first shows that the saved setting carries into the game, where
			// the volume is 0.
			run.Start("menu").Do("frames 1", "click SoundButton");
			run.Start("game").Do("frames 1");
			LevelLoader loader = HostRun.Get<LevelLoader>("LevelLoader");
			var levels = HostRun.Field<IList<IList<Block>>>(loader, "levels");
			// Bucket 0 holds no default chunk, and each of the buckets 1 to 10 holds one.
			Assert.Equal(new[] { 0, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }, levels.Select(bucket => bucket.Count));
			// The Cloud pool is filled to 8, while some Platform_Solid copies are already out of
			// the pool and placed in the scene.
			Assert.Equal(8, loader.buffer["Cloud"].Count);
			Assert.True(loader.buffer["Platform_Solid"].Count < 15);
			Assert.Contains(UnityEngine.Object.FindSceneObjectsOfType(typeof(GameObject)), o => o.name == "Platform_Solid(Clone)");
			Assert.True(HostRun.Find("HUD_Camera").active);
			Assert.Equal(0, AudioListener.volume);
			PackedSprite fade = HostRun.Get<PackedSprite>("FadeInBackground");
			// After 60 frames the fade-in is part way, with alpha from 0.1 to 0.3. Twenty frames
			// later its sprite has been removed.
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
			// The goat rests at y 40, sleeping, for 49 frames, and within 5 more frames it is
			// rising with the up animation.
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
				// Consecutive repeats of a clip are recorded once, so clips lists the order in
				// which the step sounds change.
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
			// A tilt with negative y sends the goat right and faces it right (positive x scale). A
			// positive y sends it left and flips the scale.
			run.Do("frames 50", "tilt 0 -0.5 0", "frames 30");
			Assert.True(Goat.position.x > 20);
			Assert.True(Goat.localScale.x > 0);
			run.Do("tilt 0 0.5 0", "frames 60");
			Assert.True(Goat.localScale.x < 0);
			Assert.True(Goat.position.x < 0);
			run.Do("tilt 0 0 0", "frames 30", "hold RightArrow");
			// Holding RightArrow moves it past x 150, and within 60 frames it comes back in below
			// -150, still facing right.
			Assert.True(run.Until(() => Goat.position.x > 150, 400));
			Assert.True(run.Until(() => Goat.position.x < -150, 60), "wrapped round: " + Goat.position.x);
			Assert.True(Goat.localScale.x > 0);
		}
		using (var run = new HostRun().Start("game"))
		{
			// At full tilt, 6 frames move the goat 30 units, which is 5 units a frame; the 10
			// frames before let the speed settle.
			run.Do("frames 50", "tilt 0 1 0", "frames 10");
			float x = Goat.position.x;
			run.Do("frames 6");
			Assert.InRange(x - Goat.position.x, 29.5f, 30.5f);
		}
	}

	[Fact]
	public void SpringsBounceHigherThanPlatformsAndNetSpringsHigherStill()
	{
		float ground, tree, net;
		// The first Rebound measures the bounce off the ground. The spring at y 70 then gives the
		// second.
		using (var run = Game("place TreeSpring 0 70"))
		{
			ground = Rebound(run);
			tree = Rebound(run);
			Assert.Equal("Boing", HostRun.Get<PackedSprite>("TreeSpring(Clone)").GetCurAnim().name);
		}
		using (var run = Game("place NetSpring 0 70"))
		{
			PackedSprite spring = HostRun.Get<PackedSprite>("NetSpring(Clone)");
			Rebound(run);
			net = Rebound(run);
			Assert.Equal("NetBoing", spring.GetCurAnim().name);
		}
		// A ground bounce is 75 to 85 high. A tree spring gives about twice that, and a net spring
		// about four times.
		Assert.InRange(ground, 75, 85);
		Assert.InRange(tree / ground, 1.8f, 2.3f);
		Assert.InRange(net / ground, 3.6f, 4.5f);
	}

	[Fact]
	public void BreakablePlatformBreaksWithoutBounceCloudExplodesAndMoversPaceWithTheirSounds()
	{
		// The solid platform at y 600 is out of reach at first, so the goat only meets the placed
		// element.
		using (var run = Game("place Breakable_Platform 0 70", "place Platform_Solid -130 600"))
		{
			PackedSprite plank = HostRun.Get<PackedSprite>("Breakable_Platform(Clone)");
			Assert.True(run.Until(() => plank.GetCurAnim() != null));
			Assert.Equal("break", plank.GetCurAnim().name);
			// A breaking plank gives no bounce, so the goat keeps falling and the plank drops
			// below 60.
			Assert.True(GoatScript.ySpeed < 0);
			run.Do("frames 20");
			Assert.True(plank.transform.position.y < 60);
		}
		using (var run = Game("place Cloud 0 70", "place Platform_Solid -130 600"))
		{
			PackedSprite cloud = HostRun.Get<PackedSprite>("Cloud(Clone)");
			Assert.True(run.Until(() => cloud.GetCurAnim() != null));
			Assert.Equal("explode", cloud.GetCurAnim().name);
			// A cloud explodes but still bounces the goat up, and its collider becomes a trigger.
			Assert.True(GoatScript.ySpeed > 0);
			Assert.True(cloud.GetComponent<BoxCollider>().isTrigger);
		}
		using (var run = Game("place Movable_Platform 0 200"))
		{
			Transform mover = HostRun.Find("Movable_Platform(Clone)").transform;
			AudioSource sound = mover.GetComponent<AudioSource>();
			run.Do("frames 60");
			// After 60 frames the mover has gone left to about x -50 with fx_foward looping. Near
			// x -116 it switches to fx_click, and 60 frames later it is heading back right with
			// fx_foward.
			Assert.InRange(mover.position.x, -55, -45);
			Assert.Equal("fx_foward", sound.clip.name);
			Assert.True(sound.loop && sound.isPlaying);
			Assert.True(run.Until(() => sound.clip.name == "fx_click"));
			Assert.InRange(mover.position.x, -117, -114);
			run.Do("frames 60");
			Assert.True(mover.position.x > -100);
			Assert.Equal("fx_foward", sound.clip.name);
		}
	}

	[Fact]
	public void RocketCarriesTheGoatUpItsHeightBurstsItsBoxAndLetsGoWithItsSpeed()
	{
		using (var run = Game("place Rocket 0 100", "place Platform_Solid -130 900"))
		{
			GameObject rocket = HostRun.Find("Rocket(Clone)");
			// Riding is shown by the goat being parented to the rocket's transform.
			Assert.True(run.Until(() => Goat.parent != null));
			Assert.Same(rocket.transform, Goat.parent);
			Assert.Equal("rocket_goat_fly", HostRun.Get<PackedSprite>("Goat").GetCurAnim().name);
			run.Do("frames 2", "tilt 0 -0.3 0", "frames 30");
			Transform box = HostRun.Find("RocketBox(Clone)").transform;
			// Bursting the box moves Piece_01 away from the box's own position. The tilt carries
			// the rocket right past x 5.
			Assert.NotEqual(box.position, box.Find("Piece_01").position);
			Assert.True(rocket.transform.position.x > 5);
			Assert.True(run.Until(() => Goat.parent == null));
			// Placed at 100, the rocket lets go at 590 to 620 and passes its upward speed, above
			// 200, to the goat.
			Assert.InRange(Goat.position.y, 590, 620);
			Assert.True(GoatScript.ySpeed > 200);
		}
		using (var run = Game("place EagleRocket 0 100", "place Platform_Solid -130 900"))
		{
			Assert.True(run.Until(() => Goat.parent != null));
			Assert.Equal("eagle_goat_fly", HostRun.Get<PackedSprite>("Goat").GetCurAnim().name);
			run.Do("frames 2");
			Assert.True(HostRun.Find("EagleBox(Clone)").active);
		}
	}

	[Fact]
	public void ShieldIconTurnsTheShieldOnWhichBlinksAndEnds()
	{
		using (var run = Game("place Shield_Icon 0 100", "place Platform_Solid -130 900"))
		{
			// The shield is a Shield(Clone) child of the goat and plays fx_shield_on.
			Assert.True(run.Until(() => GoatScript.IsShield));
			GameObject icon = HostRun.Find("Shield_Icon(Clone)");
			Transform shield = Goat.Find("Shield(Clone)");
			Assert.Equal("fx_shield_on", shield.GetComponent<AudioSource>().clip.name);
			run.Do("frames 2");
			Assert.False(icon.active);
			// Collecting the icon deactivates it and returns it to the Shield_Icon pool.
			Assert.Contains(icon, HostRun.Get<LevelLoader>("LevelLoader").buffer["Shield_Icon"]);
			Assert.True(HostRun.Find("Shield_IconBox(Clone)").active);
			run.Do("frames 300");
			var depths = new HashSet<float>();
			for (int i = 0; i < 60; i++) { run.Do("frames 1"); depths.Add(shield.position.z); }
			// Near its end the shield blinks by swapping depth between 0 and -1000 while still on.
			// It then turns off within 300 frames with fx_shield_off.
			Assert.Equal(new HashSet<float> { 0, -1000 }, depths);
			Assert.True(GoatScript.IsShield);
			Assert.True(run.Until(() => !GoatScript.IsShield, 300));
			Assert.Equal("fx_shield_off", shield.GetComponent<AudioSource>().clip.name);
		}
	}

	[Fact]
	public void EnemiesKillAnUnshieldedGoatUnlessStompedFromAbove()
	{
		using (var run = Game("place Spider 0 100", "place Platform_Solid -130 600"))
		{
			// An enemy that reaches the goat kills it, which logs a Die event carrying the chunk
			// name.
			Assert.True(run.Until(() => GoatScript.IsDead, 120));
			Assert.Equal("die", HostRun.Get<PackedSprite>("Goat").GetCurAnim().name);
			Assert.Contains("trackEvent(\"Endless Gameplay Mode\", \"Die\", \"Level_00_test\", 1)", run.Output);
		}
		using (var run = Game("place Vulture 45 100", "place Platform_Solid -130 600"))
		{
			Assert.True(run.Until(() => GoatScript.IsDead, 120));
		}
		using (var run = Game("place Spider 70 40", "place Platform_Solid -130 600"))
		{
			GameObject spider = HostRun.Find("Spider(Clone)");
			// The goat rests for 49 frames and then holds right for 50, so it comes down onto the
			// spider at y 40 from above.
			run.Do("frames 49", "hold RightArrow", "frames 50", "release RightArrow");
			Assert.True(run.Until(() => spider.GetComponent<PackedSprite>().GetCurAnim().name == "bump", 60));
			run.Do("frames 30");
			Assert.False(GoatScript.IsDead);
			Assert.Equal("fx_spider_die_1", spider.GetComponent<AudioSource>().clip.name);
			// The stomp plays the spider's die sound, drops it below 40, shows blood and bounces
			// the goat above 100.
			Assert.True(spider.transform.position.y < 40);
			Assert.True(HostRun.Find("SpiderBlood(Clone)").active);
			Assert.True(Goat.position.y > 100);
		}
	}

	[Fact]
	public void DashGoesToTheMarkedTargetKillsItAndBouncesOff()
	{
		using (var run = Game("place Spider 0 170", "place Platform_Solid -130 600"))
		{
			GameObject spider = HostRun.Find("Spider(Clone)");
			Assert.True(run.Until(() => HostRun.Find("DashTarget(Clone)") != null, 120));
			// The dash marker appears on the enemy within reach, and a tap starts the dash and
			// logs Used Dash.
			Assert.Same(spider, HostRun.Get<DashTarget>("DashTarget(Clone)").attachedTo);
			run.Do("tap");
			Assert.True(GoatScript.isDash);
			Assert.Contains("\"Used Dash\"", run.Output);
			Assert.True(run.Until(() => spider.GetComponent<PackedSprite>().GetCurAnim().name == "bump", 60));
			// Killing the target ends with a bounce faster than 200, and the goat survives.
			Assert.True(run.Until(() => GoatScript.ySpeed > 200, 60));
			Assert.False(GoatScript.IsDead);
		}
	}

	[Fact]
	public void ALongClimbStreamsNewChunksAndReusesPooledElements()
	{
		using (var run = new HostRun().Start("game"))
		{
			var platforms = new HashSet<int>();
			var chunks = new HashSet<string>();
			// Over 3000 frames, distinct Platform_Solid instance IDs are counted. Seeing only 5 to
			// 20 while climbing past 2500 shows that copies are reused, not created new.
			for (int i = 0; i < 300; i++)
			{
				run.Do("frames 10");
				foreach (UnityEngine.Object o in UnityEngine.Object.FindSceneObjectsOfType(typeof(GameObject)))
					if (o.name == "Platform_Solid(Clone)") platforms.Add(o.GetInstanceID());
				chunks.Add(HostRun.Get<LevelLoader>("LevelLoader").getCurrentLevel());
			}
			Assert.True(Goat.position.y > 2500, "climbed " + Goat.position.y);
			Assert.InRange(platforms.Count, 5, 20);
			// getCurrentLevel may return null between chunks, so null is allowed in the set.
			Assert.Subset(new HashSet<string> { null, "01_column", "02_clouds", "03_springs" }, chunks);
			Assert.Contains("02_clouds", chunks);
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void ScoreIsTheHeightCountedUpOnTheLabelAndZeroBelowAHundred()
	{
		using (var run = new HostRun().Start("game"))
		{
			SpriteText label = HostRun.Get<SpriteText>("ScoreLabel");
			var shown = new List<int>();
			float top = 0;
			for (int i = 0; i < 600; i++)
			{
				run.Do("frames 1");
				shown.Add(int.Parse(label.Text));
				top = Math.Max(top, Goat.position.y);
			}
			// MyScore is the goat's highest y rounded, and the label never goes down.
			Assert.Equal(Mathf.RoundToInt(top), HostRun.Get<Score>("Score").MyScore);
			Assert.Equal(shown.OrderBy(n => n), shown);
			// Heights under 100 show as 0, so the first non-zero value shown is at least 100.
			Assert.True(shown.Where(n => n > 0).Min() >= 100);
			int first = shown.FindIndex(n => n > 0);
			// The label counts up by less than 30 a frame and ends within 30 of the score.
			Assert.True(shown[first + 1] > shown[first] && shown[first + 1] < shown[first] + 30, "counted up, not jumped");
			Assert.InRange(HostRun.Get<Score>("Score").MyScore - shown.Last(), 0, 30);
		}
	}

	[Fact]
	public void CameraFollowsUpOnlyAndTheBackgroundsRecycleAndChangeArtworkByScore()
	{
		using (var run = new HostRun().Start("game"))
		{
			Transform camera = HostRun.Find("Main Camera").transform;
			run.Do("frames 400");
			float highest = camera.position.y;
			Assert.True(highest > 200);
			// While the goat falls, the main and background cameras stay at their highest y.
			run.Until(() => GoatScript.ySpeed < 0);
			run.Do("frames 5");
			Assert.True(Goat.position.y < highest);
			Assert.Equal(highest, camera.position.y);
			Assert.Equal(highest, HostRun.Find("BackgroundCamera").transform.position.y);
			run.Do("frames 5600");
			Assert.True(HostRun.Get<Score>("Score").MyScore > 5000);
			var tiles = UnityEngine.Object.FindSceneObjectsOfType(typeof(PackedSprite)).Cast<PackedSprite>().Where(t => t.name == "BackgroundTile(Clone)").ToList();
			// Eight background tiles are recycled, and the lowest are above 1000 after about 5600
			// frames. Some have moved past the first artwork.
			Assert.Equal(8, tiles.Count);
			Assert.True(tiles.Min(t => t.transform.position.y) > 1000, "the lowest tiles went to the top");
			Assert.Contains(tiles, t => t.GetCurAnim() != null && t.GetCurAnim().name != "Background_art0");
			// The layer 03 camera sits 50 to 70 above -284.65.
			Assert.InRange(HostRun.Find("BackgroundCamera_03").transform.position.y, -284.65f + 50, -284.65f + 70);
			Assert.Equal("Background_03_art0", HostRun.Get<PackedSprite>("Background_03Tile(Clone)").GetCurAnim().name);
		}
		using (var run = new HostRun().Start("game"))
		{
			run.Do("frames 1");
			// Setting the goat's private y to 12000 jumps the climb.
			HostRun.SetField(GoatScript, "y", 12000f);
			run.Do("frames 8");
			var upper = UnityEngine.Object.FindSceneObjectsOfType(typeof(GameObject)).Cast<GameObject>().Where(t => t.name == "BackgroundUpperTile(Clone)").Select(t => t.transform.position.y).OrderBy(y => y).ToList();
			// The upper tiles are 479 apart from 10316.39 + 480: y = 10796.39, 11275.39, and so
			// on. The top tile's upper edge (+240) reaches at least 480 above the camera.
			Assert.Equal(upper.Select((y, i) => 10316.39f + 480 + 479 * i), upper);
			Assert.True(upper.Last() + 240 >= HostRun.Find("BackgroundUpperCamera").transform.position.y + 480);
		}
	}

	[Fact]
	public void StarRacesToTheSavedBestAndPassingItPausesForTheNewHighScore()
	{
		using (var run = new HostRun())
		{
			run.Start("menu");
			// A saved best of 300 is written to PlayerPrefs as JSON under Normal before the game
			// starts.
			PlayerPrefs.SetString("Scores", "{\"Normal\":[{\"Name\":\"Ann\",\"Score\":300.0}]}");
			PlayerPrefs.Save();
			run.Start("game").Do("frames 2");
			Assert.Equal("300", HostRun.Get<SpriteText>("HighScoreLabel").Text);
			Transform star = HostRun.Find("ProgStar").transform;
			float low = star.position.y;
			Assert.True(run.Until(() => HostRun.Get<Score>("Score").MyScore > 200));
			Assert.True(star.position.y > low);
			// Passing the best pauses time (timeScale 0). The star lights and centres on its
			// parent's x, and the goat is frozen.
			Assert.True(run.Until(() => Time.timeScale == 0));
			Assert.Equal("light", star.GetComponent<PackedSprite>().GetCurAnim().name);
			Assert.True(run.Until(() => HostRun.Find("NewHighScoreEffects") != null, 30));
			Assert.Equal(star.parent.position.x, star.position.x);
			float goat = Goat.position.y;
			run.Do("frames 10");
			Assert.Equal(goat, Goat.position.y);
			// Time resumes within 300 frames, and the star and the effects are removed.
			Assert.True(run.Until(() => Time.timeScale == 1, 300));
			run.Do("frames 2");
			Assert.Null(HostRun.Find("ProgStar"));
			Assert.Null(HostRun.Find("NewHighScoreEffects"));
		}
	}

	[Fact]
	public void TutorialGoesAtItsScoreAndSpriteAnimationsFreezeWhilePaused()
	{
		using (var run = new HostRun().Start("game"))
		{
			// Pausing stops the tutorial sprite's animation, and unpausing restarts it.
			run.Do("frames 2", "click PauseButton");
			PackedSprite tutorial = HostRun.Get<PackedSprite>("Tutorial");
			Assert.True(tutorial.paused);
			run.Do("click PauseButton");
			Assert.False(tutorial.paused);
			Assert.True(run.Until(() => HostRun.Find("Tutorial") == null));
			// The tutorial and its tilt text go once the score reaches 300.
			Assert.True(HostRun.Get<Score>("Score").MyScore >= 300);
			Assert.Null(HostRun.Find("Tutorial_Tilt_text"));
		}
	}

	[Fact]
	public void BlockBackgroundAddsUpItsChildrensSpriteHeights()
	{
		using (var run = new HostRun().Start("game"))
		{
			// Two children with sprite heights 120 and 200 give a block height of 320 and a child
			// count of 2.
			var block = new GameObject("Block");
			foreach (float height in new[] { 120f, 200f })
			{
				var tile = new GameObject("Tile");
				tile.AddComponent<PackedSprite>().height = height;
				tile.transform.parent = block.transform;
			}
			BlockBackground background = block.AddComponent<BlockBackground>();
			run.Do("frames 1");
			Assert.Equal(320, background.height);
			Assert.Equal(2, background.childCount);
		}
	}

	[Fact]
	public void FarBackgroundsFollowTheScoreShowTheTilesInViewCycleThemAndGo()
	{
		using (var run = new HostRun().Start("game"))
		{
			run.Do("frames 1");
			Score score = HostRun.Get<Score>("Score");
			var far = HostRun.Field<IList<GameObject>>(HostRun.Get<Background_04>("BackgroundCamera_04"), "backgrounds");
			// Setting Score's private distance to 75000 places camera 04 at y 507 to 508 with its
			// first tile showing art0.
			HostRun.SetField(score, "distance", 75000f);
			run.Do("frames 3");
			Assert.InRange(HostRun.Find("BackgroundCamera_04").transform.position.y, 507, 508);
			Assert.True(far[0].active);
			Assert.Equal("Background_04_art0", far[0].GetComponent<PackedSprite>().GetCurAnim().name);
			// Stepping distance from 75000 to 200000 by 1000, two frames each, recycles the first
			// far tile. It ends inactive at 942.3416 + 3 × 480 = 2382.3416.
			for (float distance = 75000; distance <= 200000; distance += 1000)
			{
				HostRun.SetField(score, "distance", distance);
				run.Do("frames 2");
			}
			Assert.False(far[0].active);
			Assert.Equal(942.3416f + 3 * 480, far[0].transform.position.y, 2);
			Assert.Contains(far, t => t.active && t.GetComponent<PackedSprite>().GetCurAnim().name != "Background_04_art0");
			// By then other tiles show later artwork and camera 03 has been removed.
			Assert.Null(HostRun.Find("BackgroundCamera_03"));
		}
	}
}
