// The start: does the engine's part for one prompted word. Builds the word game scene, prompts the word
// given on the command line, lets the game spawn every letter and fly each creature into its slot, and
// steps frames until the word is finished and cleaned up.
using System;
using System.Collections.Generic;
using UnityEngine;

static class Program
{
	const float FrameTime = 1f / 30f;
	const float MaxSeconds = 120;

	static int Main(string[] args)
	{
		if (args.Length < 1)
		{
			Console.Error.WriteLine("usage: dotnet run --project example -- <word key> [player name]");
			return 2;
		}

		WordGameScene scene = WordGameScene.Build();
		scene.gui.print = true;
		if (args.Length > 1)
		{
			ElvinixSystem.SetPlayerName(args[1]);
		}
		Engine.Step(FrameTime);

		if (!ElvinixSystem.PromptForWord(args[0]))
		{
			return 1;
		}

		HashSet<ElvinixControl> seen = new HashSet<ElvinixControl>();
		bool collecting = false;
		for (float time = 0; time < MaxSeconds; time += FrameTime)
		{
			Engine.Step(FrameTime);
			foreach (ElvinixControl elvinix in UnityEngine.Object.FindObjectsOfType<ElvinixControl>())
			{
				if (seen.Add(elvinix))
				{
					Console.WriteLine("Spawned " + elvinix.ElvinixType + " at " + elvinix.transform.position);
				}
			}
			// The slots are open once the GUI was shown the prompt: then the game spawns and collects by itself.
			if (!collecting && scene.gui.Count("ShowPrompt") > 0)
			{
				collecting = true;
				ElvinixSystem.AutoCollectSpawners();
				ElvinixSystem.AutoCollectNemies();
			}
			if (ElvinixSystem.IsFinishedWithPrompt && UnityEngine.Object.FindObjectOfType<ElvinixControl>() == null)
			{
				Console.WriteLine("Word finished and cleaned up after " + time.ToString("0.0") + " s.");
				return 0;
			}
		}
		Console.Error.WriteLine("The word was not finished in " + MaxSeconds + " s.");
		return 1;
	}
}
