/*
 * Holds a serialized character name exposed through a read-write property.
 */
using UnityEngine;

public class CharacterInfo : MonoBehaviour
{
	[SerializeField]
	string characterName;

	public string CharacterName
	{
		get { return characterName; }
		set { characterName = value; }
	}
}
