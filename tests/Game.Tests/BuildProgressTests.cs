/*
 * Checks the build-progress script nodes and the random build-scene loader against the
 * savedata.save file in the data folder. Run executes a node with at most one input and requires
 * it to finish in that call. The first test completes a build, saves it, resets memory and loads
 * it back, so the result only comes back after LoadData. The other tests write the file by hand,
 * start a build-select scene and check which scene loaded and what the file holds afterwards.
 */
using System.IO;
using CalmScript;
using JALVIBEX;
using UnityEngine;
using Xunit;

public class BuildProgressTests : SceneTest
{
	static void Run(ScriptAction node, string port = null, object value = null)
	{
		if (port != null)
		{
			node.SetInput(port, value);
		}
		node.Execute();
		Assert.True(node.IsDone);
	}

	[Fact]
	public void ProgressIsSavedToAndLoadedFromTheDataFolder()
	{
		Run(new PersistentBuildProgressCallResetAll());
		Run(new PersistentBuildProgressCallSetCompleted(), "name", "crane");
		Run(new PersistentBuildProgressCallSaveData());
		// Completed builds are saved as "name:1" lines.
		Assert.Equal("crane:1", File.ReadAllText(Path.Combine(dataPath, "savedata.save")).Trim());

		// The reset clears the progress in memory; the file keeps the line until LoadData reads it
		// back.
		Run(new PersistentBuildProgressCallResetAll());
		PersistentBuildProgressCallIsCompleted isCompleted = new PersistentBuildProgressCallIsCompleted();
		Run(isCompleted, "name", "crane");
		Assert.False((bool)isCompleted.GetOutput("result"));

		Run(new PersistentBuildProgressCallLoadData());
		Run(isCompleted, "name", "crane");
		Assert.True((bool)isCompleted.GetOutput("result"));
	}

	// A build-select scene: the lookup with two build scenes and the loader that starts one of them.
	static void StartRandomBuildScene(string settings = "")
	{
		GameObject go = new GameObject("buildSelect");
		// The object starts inactive so both components are set up through JsonUtility before they
		// wake on SetActive(true).
		go.SetActive(false);
		BuildSceneLookup lookup = go.AddComponent<BuildSceneLookup>();
		// settings is pasted in front of the list and must end with a comma. Only "train" has
		// isFinal set, to false.
		JsonUtility.FromJsonOverwrite("{" + settings + "\"buildScenes\":[{\"Name\":\"crane\",\"sceneName\":\"build_crane\"},{\"Name\":\"train\",\"sceneName\":\"build_train\",\"isFinal\":false}]}", lookup);
		// The lookup field is set by the lookup's instance id inside the JSON.
		JsonUtility.FromJsonOverwrite("{\"lookup\":{\"instanceID\":" + lookup.GetInstanceID() + "}}", go.AddComponent<LoadRandomBuildScene>());
		go.SetActive(true);
		Run(0.1f);
	}

	[Fact]
	public void RandomBuildSceneIsAnUnplayedOneAndAllPlayedStartsOver()
	{
		Application.levelNames.Clear();
		Application.levelNames.AddRange(new[] { "build_select", "build_crane", "build_train" });
		// Crane is already played, so train is the only unplayed scene.
		File.WriteAllText(Path.Combine(dataPath, "savedata.save"), "crane:1\n");

		StartRandomBuildScene();
		Assert.Equal("build_train", Application.loadedLevelName);
		// Starting a scene marks it in the file at once.
		Assert.Equal(new[] { "crane:1", "train:1" }, File.ReadAllLines(Path.Combine(dataPath, "savedata.save")));

		// With every scene played, progress starts over: the file holds only the scene just
		// picked, whichever it was.
		StartRandomBuildScene();
		string[] saved = File.ReadAllLines(Path.Combine(dataPath, "savedata.save"));
		Assert.Single(saved);
		Assert.Equal("build_" + saved[0].Replace(":1", ""), Application.loadedLevelName);
	}

	[Fact]
	public void WithOnlyFinalScenesTheOthersAreNeitherPickedNorAwaited()
	{
		Application.levelNames.Clear();
		Application.levelNames.AddRange(new[] { "build_select", "build_crane", "build_train" });
		File.WriteAllText(Path.Combine(dataPath, "savedata.save"), "crane:1\n");

		// With onlyUseFinalScenes, train (isFinal false) is never picked, and the played crane is
		// loaded anyway. The file isn't reset or extended.
		StartRandomBuildScene("\"onlyUseFinalScenes\":true,");
		Assert.Equal("build_crane", Application.loadedLevelName);
		Assert.Equal(new[] { "crane:1" }, File.ReadAllLines(Path.Combine(dataPath, "savedata.save")));
	}
}
