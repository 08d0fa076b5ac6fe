/*
 * Checks two rules outside full play: the difficulty rows that PercentageLevelsProgression yields
 * in order, and the point where MovableEntity.PositionInFuture predicts a vulture will be. The
 * progression is read directly as an enumerator, while the vulture is placed in a running 00_test
 * scene and moved by hand.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests
{
	[Fact]
	public void DifficultyRowsAdvanceAfterTheirUseCounts()
	{
		IEnumerator<int> progression = new PercentageLevelsProgression();
		var picked = Enumerable.Range(0, 200).Select(i => { progression.MoveNext(); return progression.Current; }).ToList();
		// Rows 1 and 2 are each used three times. The next five picks come from 2 and 3, the next
		// seven from 2 to 4, and from pick 150 on only 7 to 10, including 10.
		Assert.Equal(new[] { 1, 1, 1, 2, 2, 2 }, picked.Take(6));
		Assert.Subset(new HashSet<int> { 2, 3 }, new HashSet<int>(picked.Skip(6).Take(5)));
		Assert.Subset(new HashSet<int> { 2, 3, 4 }, new HashSet<int>(picked.Skip(11).Take(7)));
		Assert.Subset(new HashSet<int> { 7, 8, 9, 10 }, new HashSet<int>(picked.Skip(150)));
		Assert.Contains(10, picked.Skip(150));
	}

	[Fact]
	public void DashAimsWhereAHorizontalMoverWillBeBouncingOffTheEdgeAtMostOnce()
	{
		using (var run = new HostRun().Start("00_test"))
		{
			run.Do("place Vulture 100 300", "frames 1");
			MovableEntity vulture = HostRun.Get<MovableEntity>("Vulture");
			vulture.transform.position = new Vector3(100, 300, 0);
			vulture.speed = 50;
			// From (100, 300), speed 50 gives (110, 301) one second ahead and speed -50 gives (50,
			// 301). A sideType of Up gives Vector3.zero.
			Assert.Equal(new Vector3(110, 301, 0), vulture.PositionInFuture(1));
			vulture.speed = -50;
			Assert.Equal(new Vector3(50, 301, 0), vulture.PositionInFuture(1));
			vulture.sideType = SideType.Up;
			Assert.Equal(Vector3.zero, vulture.PositionInFuture(1));
		}
	}
}
