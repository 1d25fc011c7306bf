using UnityEngine;

/// <summary>
/// Game menu controller.
/// </summary>
public class GameMenu : MonoBehaviour
{
	/// <summary>
	/// True if the build button was pressed.
	/// </summary>
	private static bool buildButton = false;

	/// <summary>
	/// True if the count button was pressed.
	/// </summary>
	private static bool countButton = false;

	/// <summary>
	/// True if the character select button was pressed.
	/// </summary>
	private static bool characterSelectButton = false;

	/// <summary>
	/// True if all button states should reset after a single frame.
	/// </summary>
	[SerializeField]
	private bool resetEachFrame;

	/// <summary>
	/// Called when the build menu button is pressed.
	/// </summary>
	void BuildButtonEvent() {
		buildButton = true;
	}

	/// <summary>
	/// Called when the count menu button is pressed.
	/// </summary>
	void CountButtonEvent() {
        countButton = true;
	}

	/// <summary>
	/// Called when the character select menu button is pressed.
	/// </summary>
	void CharacterSelectButtonEvent() {
		characterSelectButton = true;
	}

	/// <summary>
	/// Checks whether the build button was pressed.
	/// </summary>
	/// <returns><c>true</c>, if the build button was pressed, <c>false</c> otherwise.</returns>
	/// <param name="consume">If set to <c>true</c> the button state will be reset.</param>
	public static bool BuildButtonPressed(bool consume) {
		bool pressed = buildButton;

		if(consume) {
			buildButton = false;
		}

		return pressed;
	}

	/// <summary>
	/// Checks whether the count button was pressed.
	/// </summary>
	/// <returns><c>true</c>, if the count button was pressed, <c>false</c> otherwise.</returns>
	/// <param name="consume">If set to <c>true</c> the button state will be reset.</param>
	public static bool CountButtonPressed(bool consume) {
		bool pressed = countButton;

		if(consume) {
			countButton = false;
		}

		return pressed;
	}

	/// <summary>
	/// Checks whether the character select button was pressed.
	/// </summary>
	/// <returns><c>true</c>, if the character select button was pressed, <c>false</c> otherwise.</returns>
	/// <param name="consume">If set to <c>true</c> the button state will be reset.</param>
	public static bool CharacterSelectButtonPressed(bool consume) {
		bool pressed = characterSelectButton;

		if(consume) {
			characterSelectButton = false;
		}

		return pressed;
	}

	/// <summary>
	/// Resets button states if resetEachFrame is true.
	/// </summary>
	void LateUpdate() {
		// Reset in LateUpdate, after all Update calls, so readers in Update still see a press
		// during the frame it happened.
		if(resetEachFrame) {
			buildButton = false;
			countButton = false;
			characterSelectButton = false;
		}
	}
}
