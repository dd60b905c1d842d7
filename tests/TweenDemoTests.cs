/*
 * Loads each demo scene into a reset engine, advances time in steps and compares transforms with
 * expected values; the shared collection keeps xUnit from running these tests in parallel over the
 * global engine.
 */
using UnityEngine;
using Xunit;

/// <summary>The tween demo scenes, run on the engine stand-in and the tween replacement.</summary>
[Collection("engine")]
public class TweenDemoTests
{
	static Transform Object(string name) => GameObject.Find(name).transform;

	/// <summary>Builds the scene, then runs the frame in which its script starts its tweens.</summary>
	static void Begin(string scene)
	{
		// Runs before loading, so each test starts from the reset state rather than whatever an
		// earlier test left behind.
		Engine.Reset();
		Player.Load(scene, 0);
		Engine.Frame(0);
		Engine.Frame(0);
	}

	[Fact]
	public void BasicsMovesBothCubesByTheOffsetAndBackForEver()
	{
		Begin("Basics");
		Engine.Frame(1);
		Assert.Equal("(-2.0, 2.0, 0.0)", Object("cubeA").position.ToString());
		Assert.Equal("(1.0, 2.0, 0.0)", Object("cubeB").position.ToString());
		Engine.Frame(1);
		Assert.Equal("(0.0, 0.0, 0.0)", Object("cubeA").position.ToString());
		Assert.Equal("(3.0, 0.0, 0.0)", Object("cubeB").position.ToString());
		// At seven seconds in all, cubeA is expected back at its one-second position, showing the
		// motion still repeats.
		Engine.Frame(5);
		Assert.Equal("(-2.0, 2.0, 0.0)", Object("cubeA").position.ToString());
	}

	[Fact]
	public void SequencesPlaysItsTimelineFourTimesYoyo()
	{
		Begin("Sequences");
		Engine.Frame(0.5f);
		Assert.Equal(1.5f, Object("target").position.y);
		Engine.Frame(1.5f);
		Transform target = Object("target");
		Assert.Equal("(4.0, 2.0, 0.0)", target.position.ToString());
		Assert.Equal("(0.0, 135.0, 0.0)", target.eulerAngles.ToString());
		Assert.Equal("(1.0, 0.2, 1.0)", target.localScale.ToString());
		Engine.Frame(6);
		Assert.Equal("(0.0, 0.0, 0.0)", target.position.ToString());
		Assert.Equal("(1.0, 1.0, 1.0)", target.localScale.ToString());
		// At ten seconds the target is expected where it stood at eight, so the timeline should
		// have stopped.
		Engine.Frame(2);
		Assert.Equal("(0.0, 0.0, 0.0)", target.position.ToString());
	}
}
