/*
 * Spawns the prefab only once per activation, in the Initialize call. UpdateBehaviour is empty,
 * and the behaviour is passive, without physics, and does not need another elvinix.
 */
using System;
using UnityEngine;

/// <summary>
/// Spawns prefab once at an offset from the elvinix, then optionally starts nextBehavior.
/// </summary>
public class ElvinixCreatePrefabBehavior : ElvinixBehaviour
{
	public ElvinixBehaviour nextBehavior;

	public GameObject prefab;

	public Vector3 relativeOffset = Vector3.zero;

	public bool randomRotation;

	public bool isOnGround = true;

	protected override bool RequireOtherElvinix
	{
		get
		{
			return false;
		}
	}

	protected override bool PassiveBehaviour
	{
		get
		{
			return true;
		}
	}

	protected override bool UsePhysics
	{
		get
		{
			return false;
		}
	}

	public override bool IsOnGround
	{
		get
		{
			return this.isOnGround;
		}
	}

	public override void Initialize(ElvinixControl elvinix, ElvinixControl[] nemies)
	{
		// The activation is skipped while this behaviour or nextBehavior is already enabled, so a
		// running chain is not started twice.
		if (!base.enabled && (nextBehavior == null || !nextBehavior.enabled))
		{
			this.Initialize(elvinix, null, this.activeTime);
		}
	}

	public override void Initialize(ElvinixControl me, ElvinixControl other, float activeTime)
	{
		base.Initialize(me, other, activeTime);
		if (this.prefab != null)
		{
			GameObject spawned = UnityEngine.Object.Instantiate<GameObject>(this.prefab);
			if (this.randomRotation)
			{
				spawned.transform.rotation = UnityEngine.Random.rotation;
			}
			else
			{
				// Without randomRotation, the rotation of the prefab asset itself is used.
				spawned.transform.rotation = this.prefab.transform.rotation;
			}
			// The offset is read in the elvinix's local axes, so (1,0,2) means 1 unit right and 2
			// units forward.
			Vector3 offset = me.transform.forward * this.relativeOffset.z + me.transform.right * this.relativeOffset.x + me.transform.up * this.relativeOffset.y;
			spawned.transform.position = me.transform.position + offset;
		}
		if (this.nextBehavior != null)
		{
			// nextBehavior starts on the same elvinix with no other elvinix.
			this.nextBehavior.Initialize(me, null);
		}
	}

	protected override void UpdateBehaviour(float dt)
	{
	}
}
