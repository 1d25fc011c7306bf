/*
 * Stores per-type data in a ScriptableObject asset: prefabs, ground and climb flags, sprites and a
 * letter sound, plus a sprite and sound for each digraph string. The serialized arrays are turned
 * into dictionaries by Initialize, either in OnEnable or on the first lookup. Every public getter
 * returns null or false when the type or digraph has no entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class ElvinixDatabase : ScriptableObject
{
	[System.Serializable]
	private class Entry
	{
		public ElvinixTypes elvinixType;
		public GameObject elvinixPrefab;
		public GameObject elvinixSpawnerPrefab;
		public bool moveOnGround;
		public bool canClimb;
		public Sprite filledSprite;
		public Sprite emptySprite;
		public AudioClip letterSound;
	}
	
	[System.Serializable]
	private class DigraphEntry
	{
		public string digraph;
		public Sprite filledSprite;
		public AudioClip sound;
	}
	
	[SerializeField]
	private GameObject basePrefab = null;
	
	[SerializeField]
	private Entry[] entries = null;
	
	[SerializeField]
	private DigraphEntry[] digraphs = null;
	
	public GameObject BasePrefab
	{
		get
		{
			return basePrefab;
		}
	}
	
	private Dictionary<ElvinixTypes, Entry> entryMap = null;
	private Dictionary<string, DigraphEntry> digraphMap = null;
	
	private void OnEnable ()
	{
		// The maps are rebuilt only if one of them is missing, so arrays that were already indexed
		// are not added twice.
		if(entryMap == null || digraphMap == null)
		{
			Initialize();
		}
	}
	
	private void Initialize ()
	{
		if(entryMap == null)
		{
			entryMap = new Dictionary<ElvinixTypes, Entry>();
		
			if(entries != null)
			{
				for(int i = 0; i < entries.Length; i++)
				{
					// Each type may appear only once, because Dictionary.Add throws on a duplicate
					// key.
					entryMap.Add(entries[i].elvinixType, entries[i]);
				}
			}
		}
		
		if(digraphMap == null)
		{
			digraphMap = new Dictionary<string, DigraphEntry>();
		
			if(digraphs != null)
			{
				for(int i = 0; i < digraphs.Length; i++)
				{
					// Keys are stored in upper case, so "sh" and "SH" count as the same digraph
					// and would collide on Add. A null digraph string throws here.
					digraphMap.Add(digraphs[i].digraph.ToUpper(), digraphs[i]);
				}
			}
		}
	}
	
	private Entry GetEntry(ElvinixTypes elvinixType)
	{
		if(entryMap == null)
		{
			Initialize();
		}
	
		Entry entry = null;
		
		if(entryMap.TryGetValue(elvinixType, out entry))
		{
			return entry;
		}
		else
		{
			return null;
		}
	}
	
	private DigraphEntry GetDigraphEntry (string digraph)
	{
		if(digraphMap == null)
		{
			Initialize();
		}
		
		DigraphEntry entry = null;
	
		// The lookup is upper-cased the same way, so "sh" finds an entry stored as "SH".
		if(digraphMap.TryGetValue(digraph.ToUpper(), out entry))
		{
			return entry;
		}
		else
		{
			return null;
		}
	}
	
	
	public GameObject GetElvinixPrefab (ElvinixTypes elvinixType)
	{
		Entry entry = GetEntry(elvinixType);
		
		if(entry != null)
		{
			return entry.elvinixPrefab;
		}
		
		return null;
	}
	
	public GameObject GetElvinixSpawnerPrefab (ElvinixTypes elvinixType)
	{
		Entry entry = GetEntry(elvinixType);
		
		if(entry != null)
		{
			return entry.elvinixSpawnerPrefab;
		}
		
		return null;
	}
	
	public bool IsMovingOnGround (ElvinixTypes elvinixType)
	{
		Entry entry = GetEntry(elvinixType);
		
		if(entry != null)
		{
			return entry.moveOnGround;
		}
		
		return false;
	}
	
	public bool CanClimb (ElvinixTypes elvinixType)
	{
		Entry entry = GetEntry(elvinixType);
		
		if(entry != null)
		{
			return entry.canClimb;
		}
		
		return false;
	}
	
	public Sprite GetFilledSprite (ElvinixTypes elvinixType)
	{
		Entry entry = GetEntry(elvinixType);
		
		if(entry != null)
		{
			return entry.filledSprite;
		}
		
		return null;
	}
	
	public Sprite GetEmptySprite (ElvinixTypes elvinixType)
	{
		Entry entry = GetEntry(elvinixType);
		
		if(entry != null)
		{
			return entry.emptySprite;
		}
		
		return null;
	}
	
	public AudioClip GetLetterSound (ElvinixTypes elvinixType)
	{
		Entry entry = GetEntry(elvinixType);
		
		if(entry != null)
		{
			return entry.letterSound;
		}
		
		return null;
	}
	
	/// <summary>
	/// On a miss, both out values are set to null and the method returns false, so callers can test
	/// the bool before using them.
	/// </summary>
	public bool GetDigraph (string digraph, out Sprite filledSprite, out AudioClip sound)
	{
		DigraphEntry entry = GetDigraphEntry(digraph);
		
		if(entry != null)
		{
			filledSprite = entry.filledSprite;
			sound = entry.sound;
			return true;
		}
		
		filledSprite = null;
		sound = null;
		return false;
	}
} // Class: ElvinixDatabase
