/*
 * Plays a sequence of animator bool parameters during a dance, one per equal slice of danceTime.
 * InitAnimationData queues animationCount consecutive names from danceBoolParams, starting at a
 * random index. StartDancing dequeues and enables the first name. Each time subDanceTimer passes
 * timePerDance, OnNextDance clears the current bool and enables the next queued one. StopDancing
 * and Abort clear whichever bool is still set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ElvinixRandomDanceBehaviour : ElvinixDanceBehaviour
{
    public enum DanceTypes
    {
        AtPosition,
        AtScreen
    }

    public string[] danceBoolParams;
    public int animationCount = 2;

    private Queue<string> playAnimations = new Queue<string>();
    private int currentDanceIndex = -1;
    private string lastPlayedAnimation;
    private float subDanceTimer;
    private float timePerDance;

    protected virtual float SubDanceT { get { return subDanceTimer / timePerDance; } }

    public override void Initialize(ElvinixControl me, ElvinixControl other, float activeTime)
    {
        base.Initialize(me, other, activeTime);

        // Sanity checks
        if (animationCount > danceBoolParams.Length)
        {
            // Clamped so that no name is queued twice.
            animationCount = danceBoolParams.Length;
        }

        // Initialize behaviour
        timePerDance = danceTime / animationCount;
        subDanceTimer = 0.0f;
        currentDanceIndex = 0;

        InitAnimationData();
    }

    public override void Abort()
    {
        playAnimations.Clear();
        subDanceTimer = 0.0f;
        currentDanceIndex = -1;

        if (lastPlayedAnimation != null)
        {
            animator.SetBool(lastPlayedAnimation, false);
            lastPlayedAnimation = null;
        }

        base.Abort();
    }

    protected override void UpdateBehaviour(float dt)
    {
        base.UpdateBehaviour(dt);

        if (IsDancing)
        {
            subDanceTimer += dt;
            if (subDanceTimer >= timePerDance)
            {
                if (currentDanceIndex < animationCount)
                {
                    // The post-increment passes 0, 1 and so on, and calls stop after
                    // animationCount slots. Since StartDancing already took the first name, the
                    // last call only clears the final bool and finds the queue empty.
                    OnNextDance(currentDanceIndex++);
                }
                // Subtracting keeps the overshoot, so slot boundaries do not drift with frame
                // time.
                subDanceTimer -= timePerDance;
            }
        }
    }

    protected override void StartDancing()
    {
        if (animator != null)
        {
            lastPlayedAnimation = playAnimations.Dequeue();
            animator.SetBool(lastPlayedAnimation, true);
        }
    }

    protected override void StopDancing()
    {
        if (lastPlayedAnimation != null)
        {
            animator.SetBool(lastPlayedAnimation, false);
            lastPlayedAnimation = null;
        }
    }

    protected virtual void OnNextDance(int danceIndex)
    {
        if (lastPlayedAnimation != null)
        {
            animator.SetBool(lastPlayedAnimation, false);
            lastPlayedAnimation = null;
        }

        if (animator != null && playAnimations.Count > 0)
        {
            lastPlayedAnimation = playAnimations.Dequeue();
            animator.SetBool(lastPlayedAnimation, true);
        }
    }

    protected virtual void InitAnimationData()
    {
        // Example: four names, start index 3 and animationCount 2 queue name 3 and then name 0.
        int initialAnimation = Random.Range(0, danceBoolParams.Length);
        for (int i = 0; i < animationCount; i++)
        {
            playAnimations.Enqueue(danceBoolParams[(initialAnimation + i) % danceBoolParams.Length]);
        }
    }
}
