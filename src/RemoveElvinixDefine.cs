using UnityEngine;

public class RemoveElvinixDefine : MonoBehaviour
{
	public float timeLeft = 6.0f;
	public string define = string.Empty;


	private ElvinixControl elvinix;

	// Use this for initialization
	void Start()
	{
		elvinix = GetComponent<ElvinixControl>();
	}

	// Update is called once per frame
	void Update()
	{
		// Counts scaled time, so a paused game also pauses the removal.
		timeLeft -= Time.deltaTime;

		if (timeLeft <= 0.0f)
		{
			//Remove define.
			if (elvinix != null && !string.IsNullOrEmpty(define))
			{
				// An empty define removes only this component and leaves the character unchanged.
				elvinix.ConsumeDefine(define);
			}

			//Then remove this.
			Destroy(this);
		}
	}
}
