using UnityEngine;
using CalmScript;

/// <summary>
/// Script node to set character name.
/// </summary>
[ScriptNode("Actions/JALVIBEX/CharacterInfo/Set Name", "Set character name.")]
public class CharacterInfoSetName : CalmScript.ScriptAction
{
	[ScriptPort("characterInfo", "Character Info component")]
	InputPort<CharacterInfo> CharacterInfo = new InputPort<CharacterInfo>();

	[ScriptPort("characterName", "Name of character")]
	InputPort<string> CharacterName = new InputPort<string>();

	/// <summary>
	/// Execute the Script Node.
	/// </summary>
	protected override void OnExecuted()
	{
		CharacterInfo characterInfo = CharacterInfo.GetValue();

		// Set character name if its valid
		if (characterInfo != null)
		{
			characterInfo.CharacterName = CharacterName.GetValue();
		}

		SetAsDone();
	}
}
