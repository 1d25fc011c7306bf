using UnityEngine;
using UnityEngine.EventSystems;
using CalmScript;

// EXAMPLE USE: A trigger area with a faked button submit.
// Keyboard key instead of physical button? Button gets clicked = get attention.

/// <summary>
/// Button, fake submit.
/// </summary>
[ScriptNode("Actions/Custom/Faked Button Submit", "")] // THIS IS A NODE!
public class ButtonFakeSubmit : ScriptAction {

    /// <summary>
    /// The button.
    /// </summary>
    [ScriptPort("Button", "Button to fake OnSubmit event on.")]
    InputPort<ISubmitHandler> button = new InputPort<ISubmitHandler>();

    /// <summary>
    /// Hands the connected handler a submit event as if the button had been activated, then always
    /// finishes, even when no handler is connected.
    /// </summary>
    protected override void OnExecuted() {

        ISubmitHandler b = button.GetValue();

        if (b != null) {
            // The handler receives a pointer event made from the current event system; nothing
            // sets its position or button.
            PointerEventData ped = new PointerEventData(EventSystem.current);
            b.OnSubmit(ped);
        }
        SetAsDone();

    }

}
