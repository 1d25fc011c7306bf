/*
 * On start, crossfades the assigned animator, or else the first one found on this object or its
 * children, into a named state at a random normalized time between offsetMin and offsetMax.
 */
using UnityEngine;

public class AnimatorStartOffset : MonoBehaviour
{
    public Animator animator;
    public string newStateName = "idle";
    public int newStateLayer;
    public float transitionDuration;

    public float offsetMin;
    public float offsetMax = 1;

    private void Start()
    {
        if (animator == null)
        {
            animator = GetComponentInChildren<Animator>();
        }

        if (animator != null)
        {
            animator.CrossFade(newStateName, transitionDuration, newStateLayer, Random.Range(offsetMin, offsetMax));
        }
        
    }
}
