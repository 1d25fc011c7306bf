/*
 * Three script nodes drive a ScrollRectSnapping component. One calls SetJumpTo and stays running
 * until the component's jumpComplete flag is set. One sets upper or lower case on its letters, and
 * one sets its ScrollerState. The last two finish in the same call and leave a null component
 * untouched.
 */
using UnityEngine;
using CalmScript;


[ScriptNode("Actions/JALVIBEX/ScrollRectSnapping", "Snaps the letter scroll GUI thingy to the specified index.")]
public class LetterScrollSnap : ScriptAction
{
    /// <summary>
    /// Kept in a field because Update polls the same component that OnExecuted started the jump on.
    /// </summary>
    ScrollRectSnapping scrollRectSnap;

    [ScriptPort("scrollRectSnapping", "The ScrollRectSnapping component.")]
    InputPort<ScrollRectSnapping> scrollRectSnapping = new InputPort<ScrollRectSnapping>();

    [ScriptPort("index", "The index of the ScrollRectSnapping component to jump to.")]
    InputPort<int> index = new InputPort<int>();


	protected override void OnExecuted()
	{
        scrollRectSnap = scrollRectSnapping.GetValue();
		if (scrollRectSnap != null)
		{
			// SetJumpTo clears jumpComplete, so Update waits for this new jump and not an earlier
			// one.
			scrollRectSnap.SetJumpTo(index);
		}
	}

	public override void Update(float dt)
	{
		// jumpComplete is set by the component's LerpToElement once its scroll x position is
		// within minDist of the jump target.
		if (scrollRectSnap.jumpComplete)
            SetAsDone();
	}
}


[ScriptNode("Actions/JALVIBEX/ScrollRectLetterCase", "Set if the scroll GUI thingy should use uppercase or lowercase letters.")]
public class LetterCase : ScriptAction
{
    [ScriptPort("scrollRectSnapping", "The ScrollRectSnapping component.")]
    InputPort<ScrollRectSnapping> scrollRectSnapping = new InputPort<ScrollRectSnapping>();

    [ScriptPort("useUppercase", "If we want to use uppercase letters. If not, it will use lowercase letters.")]
    InputPort<bool> useUppercase = new InputPort<bool>();


    protected override void OnExecuted()
    {
        ScrollRectSnapping srs = scrollRectSnapping.GetValue();
        if (srs != null)
        {
            // SetLetterCase rewrites each element's Text in place, so switching case back and
            // forth works on the current text.
            srs.SetLetterCase(useUppercase);
        }
        SetAsDone();
    }
}


[ScriptNode("Actions/JALVIBEX/ScrollRectSetState", "Set the scroll GUI thingy's state.")]
public class LetterState : ScriptAction
{
    [ScriptPort("scrollRectSnapping", "The ScrollRectSnapping component.")]
    InputPort<ScrollRectSnapping> scrollRectSnapping = new InputPort<ScrollRectSnapping>();

    [ScriptPort("state", "If we want to use uppercase letters. If not, it will use lowercase letters.")]
    InputPort<ScrollRectSnapping.ScrollerState> state = new InputPort<ScrollRectSnapping.ScrollerState>();


    protected override void OnExecuted()
    {
        ScrollRectSnapping srs = scrollRectSnapping.GetValue();
        if (srs != null)
        {
            srs.SetState(state);
        }
        SetAsDone();
    }
}
