/*
 * Fades the length of a child TrailRenderer in and out once per frame at disappearSpeed per
 * second. While active, the trail grows back up to the length it had at Start. While inactive, it
 * shrinks toward -1. Setting IsOverriden pauses this, so other code can set TrailTime directly
 * within -1 to 1.
 */
using UnityEngine;

public class ElvinixTrail : MonoBehaviour
{
	public float disappearSpeed = 1.0f;


	private bool isActive;

	private TrailRenderer trailRenderer;
	/// <summary>
	/// Trail length captured in Start; the active branch grows the renderer's time toward this
	/// value and caps it there.
	/// </summary>
	private float trailTime;

	private bool isOverriden;

	public bool IsActive
	{
		get
		{
			return isActive;
		}
		set
		{
			isActive = value;
			if (isActive)
			{
				trailRenderer.enabled = true;
			}
		}
	}

	public bool IsOverriden
	{
		get
		{
			return isOverriden;
		}
		set
		{
			isOverriden = value;
		}
	}

	public float TrailTime
	{
		get
		{
			return trailRenderer.time;
		}
		set
		{
			trailRenderer.time = Mathf.Clamp(value, -1.0f, 1.0f);
		}
	}

	void Start()
	{
		trailRenderer = GetComponentInChildren<TrailRenderer>();
		if (trailRenderer != null)
		{
			trailRenderer.enabled = false;
			trailTime = trailRenderer.time;
		}
		else
		{
			enabled = false;
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (!isOverriden)
		{
			if (isActive)
			{
				if (trailRenderer.time < trailTime)
				{
					trailRenderer.time += Time.deltaTime * disappearSpeed;
				}
				else if (trailRenderer.time > trailTime)
				{
					trailRenderer.time = trailTime;
				}
			}
			else
			{
				// For example, with disappearSpeed 1 a trail at time 0.5 reaches -1 after about
				// 1.5 seconds of game time.
				if (trailRenderer.time > -1.0f)
				{
					trailRenderer.time -= Time.deltaTime * disappearSpeed;
				}
				else if (trailRenderer.time < -1.0f)
				{
					trailRenderer.time = -1.0f;
				}
			}
		}
	}
}
