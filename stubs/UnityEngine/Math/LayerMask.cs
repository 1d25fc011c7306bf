// Stand-in for UnityEngine.LayerMask (Unity engine replacement): 32-bit layer mask, and the layer name table behind NameToLayer.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		// Bit n set means layer n is included.
		public int value;

		static readonly string[] layerNames = CreateBuiltInLayers();

		static string[] CreateBuiltInLayers()
		{
			string[] names = new string[32];
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			return names;
		}

		public static implicit operator int(LayerMask mask) { return mask.value; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.value = intVal;
			return mask;
		}

		// -1 when no layer has that name.
		public static int NameToLayer(string layerName)
		{
			if (layerName == null)
			{
				return -1;
			}
			for (int i = 0; i < layerNames.Length; i++)
			{
				if (layerNames[i] == layerName)
				{
					return i;
				}
			}
			return -1;
		}

		// Stand-in only, not in Unity: names a layer, as Unity's Tags and Layers settings would. Null or "" unnames it.
		public static void SetLayerName(int layer, string name)
		{
			if (layer < 0 || layer >= layerNames.Length)
			{
				throw new ArgumentOutOfRangeException(nameof(layer), "Layer must be in 0..31.");
			}
			layerNames[layer] = string.IsNullOrEmpty(name) ? null : name;
		}
	}
}
