/*
 * Destroys its game object on the first frame its AudioSource is missing or not playing.
 */
using UnityEngine;
[RequireComponent(typeof(AudioSource))]
public class DestroyWhenAudioDone : MonoBehaviour {

	AudioSource audioSource;

	void Awake()
	{
		audioSource = GetComponent<AudioSource>();
	}

	// Update is called once per frame
	void Update () 
	{
		if(audioSource == null || audioSource.isPlaying == false)
		{
			Destroy(gameObject);
		}
	}
}
