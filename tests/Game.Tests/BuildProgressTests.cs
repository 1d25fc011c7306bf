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
		Assert.Equal("crane:1", File.ReadAllText(Path.Combine(dataPath, "savedata.save")).Trim());

		Run(new PersistentBuildProgressCallResetAll());
		PersistentBuildProgressCallIsCompleted isCompleted = new PersistentBuildProgressCallIsCompleted();
		Run(isCompleted, "name", "crane");
		Assert.False((bool)isCompleted.GetOutput("result"));

		Run(new PersistentBuildProgressCallLoadData());
		Run(isCompleted, "name", "crane");
		Assert.True((bool)isCompleted.GetOutput("result"));
	}
}
