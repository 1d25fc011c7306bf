using UnityEngine;
using CalmScript;

/// <summary>
/// Script node to get character name from CharacterInfo component.
/// </summary>
[ScriptNode("Actions/JALVIBEX/CharacterInfo/Get Name", "Get character name.")]
public class CharacterInfoGetName : CalmScript.ScriptAction
{
	[ScriptPort("characterInfo", "Character Info component")]
	InputPort<CharacterInfo> CharacterInfo = new InputPort<CharacterInfo>();

	[ScriptPort("characterName", "Name of character")]
	OutputPort<string> CharacterName = new OutputPort<string>();

	/// <summary>
	/// Execute the Script Node.
	/// </summary>
	protected override void OnExecuted()
	{
		CharacterInfo characterInfo = CharacterInfo.GetValue();

		// Get Character name if its valid
		if (characterInfo != null)
		{
			CharacterName.Value = characterInfo.CharacterName;
		}
		else
		{
			CharacterName.Value = string.Empty;
		}

		SetAsDone();
	}
}
