/*
 * Instantiates equipment prefabs and parents each one to the child found by Search for its
 * slotName, or to the root when there is no slot or it is not found. Each item keeps the prefab's
 * local pose plus localOffset. Every spawned item is recorded, so UnequipItem destroys only items
 * created here and UnequipAllItems destroys and forgets them all.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ElvinixEquipHelper : MonoBehaviour
{
	private ElvinixControl elvinix;

	private List<GameObject> spawnedObjects = new List<GameObject>();

	private void Start()
	{
		// EquipItem relies on elvinix being set here.
		this.elvinix = base.GetComponent<ElvinixControl>();
	}

	public GameObject EquipItem(ElvinixEquipHelper.EquipPrefab equip)
	{
		if (equip.prefab != null)
		{
			Transform slot = string.IsNullOrEmpty(equip.slotName) ? this.elvinix.transform : this.elvinix.transform.Search(equip.slotName);
			if (slot == null)
			{
				Debug.LogWarning("Unable to find the slotname [" + equip.slotName + "] on this elvinix.", this);
				slot = this.elvinix.transform;
			}
			GameObject item = UnityEngine.Object.Instantiate<GameObject>(equip.prefab);
			// The prefab's local values are read before reparenting, because assigning parent
			// keeps the world pose and would change the local values.
			Vector3 localPosition = item.transform.localPosition + equip.localOffset;
			Quaternion localRotation = item.transform.localRotation;
			Vector3 localScale = item.transform.localScale;
			item.transform.parent = slot;
			item.transform.localPosition = localPosition;
			item.transform.localRotation = localRotation;
			item.transform.localScale = localScale;
			this.spawnedObjects.Add(item);
			return item;
		}
		return null;
	}

	public void UnequipItem(GameObject item)
	{
		// Removal comes first, so objects not spawned here are never destroyed, and entries
		// already destroyed are just dropped from the list.
		if (this.spawnedObjects.Remove(item) && item != null)
		{
			UnityEngine.Object.Destroy(item);
		}
	}

	public void UnequipItems(IEnumerable<GameObject> items)
	{
		foreach (GameObject item in items)
		{
			this.UnequipItem(item);
		}
	}

	public void UnequipAllItems()
	{
		for (int i = 0; i < this.spawnedObjects.Count; i++)
		{
			if (this.spawnedObjects[i] != null)
			{
				UnityEngine.Object.Destroy(this.spawnedObjects[i]);
			}
		}
		this.spawnedObjects.Clear();
	}

	[Serializable]
	public class EquipPrefab
	{
		public string slotName;

		public GameObject prefab;

		public Vector3 localOffset;
	}
}
