using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps a looping letter strip moving, scales letters up near a focus point, and can glide the
/// strip to a chosen letter.
/// </summary>
public class ScrollRectSnapping : MonoBehaviour
{
    public RectTransform scrollRect;
    public RectTransform[] snappingElements;

    //just a position on the screen, preferably where you want the letters to be snapped to
    public RectTransform snappingPosition;

    //other public variables
    public float maxDistScale = 0.6f;
    public float minDistScale = 0.5f;
    public bool UseUppercase = true;
    public float idleScrollSpeed = 25;

    //private variables

    private Vector3 minScale;
    private Vector3 maxScale;


    //those variables are to help avoid bad things due to the low statement, set at one, it will change buttons too soon and cause the scrolling to stay the same letters
    private int minButtonNum = 2;
    private float maxDist = 7f;
    private float minDist = 0.1f;

    [HideInInspector]
    public ScrollerState state;

    //just to know if the scrolling is idle or not
    private bool IdleScroll = true;

    [HideInInspector]
    public enum ScrollerState
    {
        off,        // don't update the gui element
        idle,       // no manipulations on the gui
        jumping     // animation playing to get to increment
    }

    //the number of distances is based on the # of buttons that's assigned in the array
    float[] distances;
    float distance;
    float jumpToIndexPosition = 0;
    bool jumping = false;
    [HideInInspector]
    public bool jumpComplete = false;
    int jumpToIndex;

    int buttonDistance;

    void Start()
    {
        // cache the scale values
        minScale = Vector3.one * maxDistScale;
        // minScale takes maxDistScale and maxScale takes minDistScale, so with the defaults a
        // letter at the focus gets 0.6 and a distant one 0.5.
        maxScale = Vector3.one * minDistScale;

        //bace on the # of buttons, so if 6 buttons are set, the array will be [6]
        int numOfButtons = snappingElements.Length;
        distances = new float[numOfButtons];

        // Assumes at least two elements with even spacing, so the gap between the first two is
        // taken as the step for every letter. For example, x of 0 and 80 gives a step of 80.
        buttonDistance = (int)Mathf.Abs(snappingElements[1].GetComponent<RectTransform>().anchoredPosition.x - snappingElements[0].GetComponent<RectTransform>().anchoredPosition.x);

        // start all the scalers at the min scale (the large view)
        foreach (RectTransform element in snappingElements)
        {
            element.transform.localScale = Vector3.one * minDistScale;
        }

		// start with correct letter case
		SetLetterCase(UseUppercase);
    }

    // I've set the update to FixedUpdate to make absolutely sure theres no missed values
    void FixedUpdate()
    {
        // Wraps the strip between x -40 and -2120 so it loops forever. Passing one end jumps to
        // the other, so the content must repeat across that span or the jump shows.
        if (scrollRect.anchoredPosition.x > -40)
        {
            scrollRect.anchoredPosition = new Vector2(-2120, scrollRect.anchoredPosition.y);
        }
        else if (scrollRect.anchoredPosition.x < -2120)
        {
            scrollRect.anchoredPosition = new Vector2(-40, scrollRect.anchoredPosition.y);
        }

        for (int i = 0; i < snappingElements.Length; i++)
        {
            // These horizontal distances are filled every step but are not read anywhere below.
            distances[i] = Mathf.Abs(snappingPosition.transform.position.x - snappingElements[i].transform.position.x);

        }

        //calculates the distance for all the buttons
        for (int i = 0; i < snappingElements.Length; i++)
        {
            distance = Vector2.Distance(snappingPosition.transform.position, snappingElements[i].transform.position);

            if (distance < maxDist)
            {
                // Maps distance to 0..1 between minDist 0.1 and maxDist 7. For example, a distance
                // of 3.55 gives t = 0.5, so the scale lands halfway between the two values.
                var t = (distance-minDist)/(maxDist-minDist);
                t = Mathf.Clamp01(t);
                snappingElements[i].transform.localScale = Vector3.Lerp(minScale, maxScale, t);
                
            }
            else
            {
                // don't bother updating the scale if it doesn't need changing
                if (snappingElements[i].transform.localScale != maxScale)
                    snappingElements[i].transform.localScale = maxScale;
            }
        }

        if (state==ScrollerState.jumping) //if it's jumping between letters
        {
            LerpToElement(jumpToIndexPosition);
        }
        else if (state == ScrollerState.idle) //se it's just keeping the letters moving like it looks to bee :)
        {
            // The idle drift pauses while a mouse button is held or any touch is down, so the
            // drift does not fight the user's drag.
            if (!Input.GetMouseButton(0) && Input.touchCount == 0)
            {
                scrollRect.anchoredPosition = new Vector2(
                    scrollRect.anchoredPosition.x - idleScrollSpeed * Time.deltaTime,
                    scrollRect.anchoredPosition.y);
            }
        }
}

    #region Lerp To Element
    /// <summary>
    /// goes to the target position
    /// </summary>
    private void LerpToElement(float position)
    {
        if (jumpComplete==false)
        {

            // The jump counts as done within minDist of the target. Even so, the lerp below still
            // runs on this frame.
            if (Mathf.Abs(scrollRect.anchoredPosition.x - jumpToIndexPosition) <= minDist) // change this if you expand the gui outside the screen
            {
                jumpComplete = true;
                SetScrollRectInteractive(true);
            }

            float diff = (position -  scrollRect.anchoredPosition.x);
            if (diff > 0)
            {
                // Because the strip wraps, going the other way round can be shorter. rightDist is
                // the path through the wrap seam, and it is taken when it beats the direct path.
                float rightDist = (scrollRect.anchoredPosition.x + (2160 - 40)) + (-40 - position);
                if (rightDist < diff)
                {
                    position = scrollRect.anchoredPosition.x - rightDist;
                }
            }
            else
            {
                float leftDist = (-40 - scrollRect.anchoredPosition.x) + position + (2160 - 40);
                if (leftDist < -diff)
                {
                    position = scrollRect.anchoredPosition.x + leftDist;
                }
            }
            // Each frame covers a share of 3 × deltaTime of the remaining gap, so the motion eases
            // out and only ends through the minDist test.
            float newX = Mathf.Lerp(scrollRect.anchoredPosition.x, position, Time.deltaTime * 3f);
            Vector2 newPosition = new Vector2(newX, scrollRect.anchoredPosition.y);
            scrollRect.anchoredPosition = newPosition;
        }
    }

    #endregion

    #region Set Jump To
    /// <summary>
    /// feeds the element you want to lerp to 
    /// </summary>
    /// <param name="index">the index you want to jump to</param>
    /// 
    public void SetJumpTo(int index)
    {
        // don't use persistence here, force a jump
        jumpComplete = false;
        state = ScrollerState.jumping;
        // Dragging is turned off during a jump so that user input cannot fight the animation. It
        // is turned back on when the jump completes.
        SetScrollRectInteractive(false);

        jumpToIndex = index;
        // The target is computed before the index wraps. Index 0 maps to -buttonDistance, which
        // means there is one spacer step before the first letter.
        jumpToIndexPosition = (jumpToIndex + 1) * -buttonDistance;

        if (jumpToIndex < 0)
        {
            jumpToIndex += snappingElements.Length;
        }
        else if (jumpToIndex > snappingElements.Length)
        {
            jumpToIndex -= snappingElements.Length;
        }
    }
    #endregion

    #region Set Colors

    public void SetLetterCase(bool useUpper)
	{
		foreach (RectTransform element in snappingElements)
		{
			// Every snapping element must carry a Text component. The text is rewritten in place,
			// so repeated calls are harmless.
			var t = element.GetComponent<Text>();
            if (useUpper)
            {
				t.text = t.text.ToUpper();
			}
			else
			{
				t.text = t.text.ToLower();
			}
		}
	}

    #endregion

    #region State Interface
    /// <summary>
    /// Informs the scroller about the application's current state, 
	/// so it's able to lock into position or jump to another "page", etc.
    /// </summary>
    public void SetState(ScrollerState s)
    {
        state = s;
    }

    #endregion

    #region Utility
    private void SetScrollRectInteractive(bool state)
    {
        // This local variable hides the field of the same name. It looks up the ScrollRect
        // component on this object, and does nothing if there is none.
        var scrollRect = GetComponent<ScrollRect>();
        if (scrollRect != null)
        {
            scrollRect.enabled = state;
        }
    }
    #endregion
}
