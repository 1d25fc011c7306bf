using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in and the game keep static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a fresh engine, and a temporary folder as persistentDataPath.
/// </summary>
public abstract class SceneTest : IDisposable
{
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected SceneTest()
	{
		Engine.Reset();
		Debug.WriteToConsole = false;
		Directory.CreateDirectory(dataPath);
		Application.persistentDataPath = dataPath;
	}

	public virtual void Dispose()
	{
		Engine.Reset();
		Directory.Delete(dataPath, true);
	}

	/// <summary>Runs frames of 1/60 s for the given time.</summary>
	protected static void Run(float seconds)
	{
		Engine.Run(seconds);
	}

	protected static bool Logged(LogType type, string part)
	{
		return Debug.Messages.Any(m => m.Key == type && m.Value.Contains(part));
	}
}

/// <summary>
/// Base of the behaviour tests: the example's word game scene, after its first frame.
/// </summary>
public abstract class WordGameTest : SceneTest
{
	protected readonly WordGameScene scene;

	protected WordGameTest()
	{
		ElvinixSystem.CleanUp(true);
		scene = WordGameScene.Build();
		Engine.Step(1f / 60);
	}

	// A press and release on the creature, through Input and the main camera's TouchCamera.
	protected void Tap(ElvinixControl c)
	{
		Input.SetMousePosition(scene.mainCamera.WorldToScreenPoint(c.transform.position));
		Input.PressMouseButton(0);
		Engine.Step(1f / 60);
		Input.ReleaseMouseButton(0);
		Engine.Step(1f / 60);
	}
}
