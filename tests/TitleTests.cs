using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine is one per process, as Unity is: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Run
{
	/// <summary>A new player on a new data folder, at the title.</summary>
	public static Player NewPlayer()
	{
		// The same draws on every run, so a battle plays out the same way.
		UnityEngine.Random.seed = 1;
		return new Player(Path.Combine(Path.GetTempPath(), "zombie-tests", Guid.NewGuid().ToString("N")));
	}

	/// <summary>A new player past the tutorial (or a restart on folder), with what setup gives, in the lobby.</summary>
	public static Player Lobby(Action setup = null, string folder = null)
	{
		Player player = folder == null ? NewPlayer() : new Player(folder);
		GameManager.instance.CompletTutorial = true;
		if(setup != null) setup();
		player.Tap("Play");
		Engine.Drain();
		return player;
	}
}

public class TitleTests
{
	[Fact]
	public void StartShowsTheTitle()
	{
		Player player = Run.NewPlayer();
		Assert.Equal("Title", player.Level);
		Assert.Contains("Title", Player.ActiveRoots());
	}

	[Fact]
	public void PlayStartsTheSoundAndLoadsTheLobbyAndOtherTapsDoNot()
	{
		Player player = Run.NewPlayer();
		player.Tap("Logo");
		Assert.Equal("Title", player.Level);
		Assert.DoesNotContain("sound Title", Engine.Drain());
		player.Tap("Play");
		Assert.Equal("Lobby", player.Level);
		Assert.Contains("sound Title", Engine.Drain());
	}

	[Fact]
	public void GaussGivesNormallyDistributedNumbers()
	{
		Gauss gauss = new Gauss(new System.Random(7), 10, 2);
		const int n = 20000;
		double sum = 0, sumSquares = 0;
		for(int i = 0; i < n; ++i)
		{
			double x = gauss.Next();
			sum += x;
			sumSquares += x * x;
		}
		double mean = sum / n;
		Assert.InRange(mean, 9.95, 10.05);
		Assert.InRange(Math.Sqrt(sumSquares / n - mean * mean), 1.95, 2.05);
	}
}
