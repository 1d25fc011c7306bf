/*
 * Picks a random scene not yet marked completed, marks it completed in PersistentBuildProgress,
 * and returns its scene name; progress is loaded in Awake and saved in OnDestroy. Once every
 * eligible scene is completed, progress is reset and all eligible scenes become candidates again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BuildSceneLookup : MonoBehaviour {
	
	public bool onlyUseFinalScenes = false;

	[Serializable]
	class BuildScene {
		public string Name;
		public string sceneName;
		public bool isFinal = true;
	}

	[SerializeField]
	BuildScene [] buildScenes;

	List<int> CompleteList = new List<int>();
	List<int> IncompleteList = new List<int>();
	
	void Awake()
	{
		PersistentBuildProgress.LoadData();
		UpdateCompleteList();
	}

	void OnDestroy()
	{
		PersistentBuildProgress.SaveData();
	}

	public string GetRandomBuildScene()
	{
		UpdateCompleteList ();

		// Integer Random.Range excludes its upper bound, so index falls inside the list; if no
		// scene is eligible the list is empty and the indexing below throws.
		int index = UnityEngine.Random.Range (0, IncompleteList.Count);
		Debug.Log ("Attempting to start scene " + buildScenes [IncompleteList [index]].sceneName + " at incomplete scene list index " + index);

		int sceneIndex = IncompleteList [index];
		PersistentBuildProgress.SetCompleted (buildScenes [sceneIndex].Name);

		return buildScenes [sceneIndex].sceneName;
	}

	bool IsSceneCompleted(string name)
	{
		return PersistentBuildProgress.IsCompleted(name);
	}
		
	void UpdateCompleteList()
	{
		CompleteList.Clear();
		IncompleteList.Clear();

		int excludedSceneCount = 0;

		for (int i = 0; i < buildScenes.Length; ++i) 
		{	
			// When onlyUseFinalScenes is false every scene is eligible; when true only scenes with
			// isFinal set are.
			bool isSceneValid = (buildScenes [i].isFinal && onlyUseFinalScenes) || !onlyUseFinalScenes;
			if (isSceneValid) 
			{
				bool complete = IsSceneCompleted (buildScenes [i].Name);
				if (complete) 
				{
					CompleteList.Add (i);
				} 
				else 
				{
					IncompleteList.Add (i);
				}
			} 
			else
			{
				excludedSceneCount++;
			}
		}


		// if all the games are completed reset the list
		if (CompleteList.Count == buildScenes.Length - excludedSceneCount)
		{
			IncompleteList.AddRange (CompleteList);

			PersistentBuildProgress.ResetAll ();
			CompleteList.Clear ();
		}
	}
}
