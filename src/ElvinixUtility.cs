/*
 * Picks a uniformly random element from an array or list, returning default(T) for a null or empty
 * collection, and tests whether a string holds a character.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ElvinixUtility {
	public static T Random<T>(this T[] items) {
		if (items != null && items.Length > 0) {
			if (items.Length > 1) {
				// The int overload of Range excludes its upper bound, so i lies in 0 to Length-1.
				int i = UnityEngine.Random.Range(0, items.Length);
				
				return items[i];
			}
			else {
				return items[0];
			}
		}
		
		return default(T);
	}
	
	public static T Random<T>(List<T> items) {
		if (items != null && items.Count > 0) {
			if (items.Count > 1) {
				int i = UnityEngine.Random.Range(0, items.Count);
				
				return items[i];
			}
			else {
				return items[0];
			}
		}
		
		return default(T);
	}

	public static bool StringContains(string str, char c)
	{
		if (str != null)
		{
			for (int i = 0; i < str.Length; ++i)
			{
				if (str[i] == c)
				{
					return true;
				}
			}
		}
		return false;
	}
}
