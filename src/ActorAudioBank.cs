/*
 * Maps names to audio clips through a serialized list, returning the first clip whose name matches
 * exactly, or null when none does.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActorAudioBank : MonoBehaviour {

	[System.Serializable]
	private class AudioData
	{
		public string Name;
		public AudioClip Clip;
	}

	[SerializeField]
	List<AudioData> actorAudioList = new List<AudioData>();

	public AudioClip GetClipWithName(string name)
	{
		AudioData data = actorAudioList.Find(x => x.Name == name);
		return data != null ? data.Clip : null;
	}
}
