/*
 * Checks that chunks built from place commands are stored as serialized Blocks, and that
 * LevelLoader plays them back at the placed positions and skips files it cannot read. It also
 * checks that a designed column leads into a level reload and that a sent projectile flies and
 * kills. Each test drives a HostRun that starts a scene, feeds it text commands and frame steps,
 * and then inspects scene objects, private fields and captured output.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

/// <summary>
/// Records that a die message reached its GameObject. Because die is private and never called here,
/// only a message sent by name can set the flag, which the projectile test then reads.
/// </summary>
public class DieProbe : MonoBehaviour
{
	public bool died;
	void die() { died = true; }
}

public class LevelDesignTests
{
	[Fact]
	public void CreateLevelWritesTheChunkThatLevelLoaderPlaysAtThePlacedHeights()
	{
		using (var run = new HostRun().Chunk("00_test", "place Platform_Solid 0 120", "place Movable_Platform 50 60", "place Cloud -60 200"))
		{
			string file = Path.Combine(run.Data, "Resources", "SerializadedLevels", "00_test.bytes");
			Block block;
			// The chunk file is read back with the same BinaryFormatter format, so a change to
			// Block's serialized shape breaks this read.
			using (Stream stream = File.OpenRead(file)) block = (Block) new BinaryFormatter().Deserialize(stream);
			Assert.Equal("00_test", block.Name);
			// TopY is the highest placed y: of 120, 60 and 200 it is 200.
			Assert.Equal(200, block.TopY);
			// The stored order puts the mover first, not the placement order Platform_Solid,
			// Movable_Platform, Cloud.
			Assert.Equal(new[] { "Movable_Platform", "Platform_Solid", "Cloud" }, block.Mementos.Cast<ElementMemento>().Select(m => m.Name));
			// The mover keeps its start point in a nested MovableEntityMemento keyed by type,
			// which gives 50, 60 here.
			var mover = (MovableEntityMemento) ((ElementMemento) block.Mementos[0]).Mementos[typeof(MovableEntityMemento)];
			Assert.Equal(50, mover.StartX);
			Assert.Equal(60, mover.StartY);

			run.Start("game").Do("frames 1");
			Assert.Equal(new Vector3(50, 60, 0), HostRun.Find("Movable_Platform(Clone)").transform.position);
			Assert.Equal(new Vector3(0, 120, 0), HostRun.Find("Platform_Solid(Clone)").transform.position);
			Assert.Equal(new Vector3(-60, 200, 0), HostRun.Find("Cloud(Clone)").transform.position);
			LevelLoader loader = HostRun.Get<LevelLoader>("LevelLoader");
			Assert.Equal("00_test", loader.getCurrentLevel());
			// After bucket 00 the loader has already chosen the next chunk, 01_column.
			Assert.Equal("01_column", HostRun.Field<string>(loader, "nextLevel"));
		}
		// A second run places a RocketBox straight into the playing 00_test scene and must log no
		// engine errors over two frames.
		using (var run = new HostRun().Start("00_test").Do("place RocketBox 0 100", "frames 2"))
		{
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void AChunkThatCannotBeReadIsLoggedAndSkipped()
	{
		using (var run = new HostRun().Chunk("00_test", "place Platform_Solid 0 60"))
		{
			// The file name gives bucket 3, but the text is not a serialized Block, so the read
			// fails.
			File.WriteAllText(Path.Combine(run.Data, "Resources", "SerializadedLevels", "03_broken.bytes"), "not a chunk");
			run.Start("game").Do("frames 1");
			// The failure is logged with the chunk's name and play goes on.
			Assert.Contains("error on:03_broken", run.Output);
			var levels = HostRun.Field<IList<IList<Block>>>(HostRun.Get<LevelLoader>("LevelLoader"), "levels");
			// Bucket 0 is empty because its only chunk was taken for play. The broken file adds
			// nothing to bucket 3, which keeps its one readable chunk.
			Assert.Empty(levels[0]);
			Assert.Single(levels[3]);
			Assert.NotNull(HostRun.Find("Platform_Solid(Clone)"));
		}
	}

	[Fact]
	public void ClimbingADesignedColumnIntoTheRestartTriggerReloadsTheLevel()
	{
		using (var run = new HostRun().Start("00_test"))
		{
			// Nine platforms, 60 apart from y 60 to 540, form the column.
			for (int y = 60; y <= 540; y += 60) run.Do("place Platform_Solid 0 " + y);
			Assert.True(run.Until(() => HostRun.Find("Goat").transform.position.y > 540, 900));
			// The level reload clears the placed platforms, so waiting for Platform_Solid to
			// vanish marks the restart; the scene name stays 00_test.
			Assert.True(run.Until(() => HostRun.Find("Platform_Solid") == null, 60));
			Assert.Equal("00_test", Application.loadedLevelName);
			run.Do("frames 1");
			// After the reload the goat is back at rest at y 40, sleeping.
			Assert.Equal(40, HostRun.Find("Goat").transform.position.y);
			Assert.Equal("sleep", HostRun.Find("Goat").GetComponent<PackedSprite>().GetCurAnim().name);
		}
	}

	[Fact]
	public void AProjectileSentMoveFliesUpGivesWhatItHitsDieAndGoesOutOfView()
	{
		using (var run = new HostRun().Start("00_test"))
		{
			run.Do("place Spider 100 200");
			DieProbe probe = HostRun.Find("Spider").AddComponent<DieProbe>();
			// The spider sits in the projectile's upward path, so the hit must reach DieProbe and
			// the projectile must then be gone.
			run.Do("frames 5", "send Projectile move", "frames 30");
			Assert.True(probe.died);
			Assert.Null(HostRun.Find("Projectile"));
		}
		using (var run = new HostRun().Start("00_test"))
		{
			run.Do("frames 10");
			// Before it is sent, the projectile rests at y 60. Sixty frames after move it is
			// between 340 and 370, and 30 frames later it has left the view and been removed.
			Assert.Equal(60, HostRun.Find("Projectile").transform.position.y);
			run.Do("send Projectile move", "frames 60");
			Assert.InRange(HostRun.Find("Projectile").transform.position.y, 340, 370);
			run.Do("frames 30");
			Assert.Null(HostRun.Find("Projectile"));
		}
	}
}
