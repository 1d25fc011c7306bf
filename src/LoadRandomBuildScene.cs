/*
 * On start, asynchronously loads the scene whose name the referenced BuildSceneLookup returns.
 */
using UnityEngine;

public class LoadRandomBuildScene : MonoBehaviour {
	
	[SerializeField]
	BuildSceneLookup lookup;

	// Use this for initialization
	void Start () 
	{
		string sceneName = lookup.GetRandomBuildScene();
		Application.LoadLevelAsync(sceneName);
	}
}
