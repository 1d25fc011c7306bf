/*
 * Attaches equipment to the elvinix while it dances. With equipAtInitialize, the items stay on
 * from Initialize until Abort. Otherwise they are added when the dance starts and removed when it
 * stops. spawnedObjects holds only the items this behaviour created, so only those are unequipped.
 */
using System.Collections.Generic;
using UnityEngine;

public class ElvinixEquipDanceBehaviour : ElvinixDanceBehaviour
{
	public bool equipAtInitialize;

	public ElvinixEquipHelper.EquipPrefab[] equipPrefabs;

	private ElvinixEquipHelper equipHelper;

	private List<GameObject> spawnedObjects = new List<GameObject>();

	public override void Initialize(ElvinixControl me, ElvinixControl other, float activeTime)
	{
		base.Initialize(me, other, activeTime);
		// Equip and unequip use this helper unchecked, so the elvinix needs a ElvinixEquipHelper.
		this.equipHelper = me.GetComponent<ElvinixEquipHelper>();
		if (this.equipAtInitialize)
		{
			this.EquipAllItems();
		}
	}

	public override void Abort()
	{
		if (this.equipAtInitialize)
		{
			this.UnequipAllItems();
		}
		base.Abort();
	}

	protected override void StartDancing()
	{
		base.StartDancing();
		if (!this.equipAtInitialize)
		{
			this.EquipAllItems();
		}
	}

	protected override void StopDancing()
	{
		if (!this.equipAtInitialize)
		{
			this.UnequipAllItems();
		}
		base.StopDancing();
	}

	private void EquipAllItems()
	{
		for (int i = 0; i < this.equipPrefabs.Length; i++)
		{
			GameObject item = this.equipHelper.EquipItem(this.equipPrefabs[i]);
			// A null result from EquipItem is also stored, and UnequipItem ignores it later
			// because the helper's list never holds null.
			this.spawnedObjects.Add(item);
		}
	}

	private void UnequipAllItems()
	{
		this.equipHelper.UnequipItems(this.spawnedObjects);
		// The list is cleared, so a second unequip, such as StopDancing followed by Abort, does
		// nothing.
		this.spawnedObjects.Clear();
	}
}
