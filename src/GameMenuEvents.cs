using CalmScript;

[ScriptNode("Events/JALVIBEX/GameMenuEvent", "Receives events from buttons in the game menu.")]
public class GameMenuEvents : ScriptEvent {
    /// <summary>
    /// Sets whether other event receivers should get the event after this.
    /// </summary>
    [ScriptPort("consumeEvents", "If this is true no other receiver can get the evnts after this one.")]
    InputPort<bool> ConsumeEvents = new InputPort<bool>();

    /// <summary>
    /// True if the build button was pressed.
    /// </summary>
    [ScriptPort("buildButtonPressed", "True if the build button was pressed.")]
    OutputPort<bool> BuildButtonPressed = new OutputPort<bool>();

    /// <summary>
    /// True if the count button was pressed.
    /// </summary>
    [ScriptPort("countButtonPressed", "True if the count button was pressed.")]
    OutputPort<bool> CountButtonPressed = new OutputPort<bool>();

    /// <summary>
    /// True if the character select button was pressed.
    /// </summary>
    [ScriptPort("characterSelectButtonPressed", "True if the character select button was pressed.")]
    OutputPort<bool> CharacterSelectPressed = new OutputPort<bool>();

    /// <summary>
    /// Raises the build button event.
    /// </summary>
    void BuildButton() {
        // Update ports.
        CharacterSelectPressed.Value = false;
        BuildButtonPressed.Value = true;
        CountButtonPressed.Value = false;

        // Report that the event occurred.
        OnEventOccured();
    }

    /// <summary>
    /// Raises the count button event.
    /// </summary>
    void CountButton() {
        // Update ports.
        CharacterSelectPressed.Value = false;
        BuildButtonPressed.Value = false;
        CountButtonPressed.Value = true;

        // Report that the event occurred.
        OnEventOccured();
    }

    /// <summary>
    /// Raises the character select button event.
    /// </summary>
    void CharacterSelectButton() {
        // Update ports.
        BuildButtonPressed.Value = false;
        CountButtonPressed.Value = false;
        CharacterSelectPressed.Value = true;

        // Report that the event occurred.
        OnEventOccured();
    }

    /// <summary>
    /// Update the menu logic.
    /// </summary>
    /// <param name="dt">Delta time in seconds.</param>
    public override void Update(float dt) {
        // Check whether the build button is pressed.
        if(GameMenu.BuildButtonPressed((bool)ConsumeEvents == true)) {
            BuildButton();
        }

        // Check whether the count button is pressed.
        if(GameMenu.CountButtonPressed((bool)ConsumeEvents == true)) {
            CountButton();
        }

        // Check whether the character select button is pressed.
        if(GameMenu.CharacterSelectButtonPressed((bool)ConsumeEvents == true)) {
            CharacterSelectButton();
        }

        // Runs after the button events so the base update sees the port values set this frame.
        base.Update(dt);
    }
}
