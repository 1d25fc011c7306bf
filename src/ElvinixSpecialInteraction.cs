using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks a reaction when the owning elvinix is interacted with: either the first possible entry in
/// list order, or a weighted random pick among all possible entries, with the default behaviours as
/// the fallback in both modes.
/// </summary>
public class ElvinixSpecialInteraction : MonoBehaviour
{
    public bool randomizeEntry = false;
    public BehaviourEntry[] interactionEntries;
    public DefaultBehaviourEntry[] defaultBehaviours;

    private ElvinixControl elvinix;

    private void Start ()
    {
        // The owning ElvinixControl must be on the direct parent object; this script lives on a
        // child.
        elvinix = transform.parent.GetComponent<ElvinixControl>();

        for (int i = 0; i < interactionEntries.Length; ++i)
        {
            // Empty entries are only warned about here; IsEntryPossible rejects them at
            // interaction time, so they never trigger.
            if (interactionEntries[i].availableBehaviours.Length == 0)
            {
                Debug.LogWarning("Interaction entry [index:" + i + "] contains a list of zero available behaviours.", this);
                continue;
            }

            ElvinixBehaviour[] behaviours = interactionEntries[i].availableBehaviours;
            for (int j = 0; j < behaviours.Length; ++j)
            {
                // A null behaviour is kept in the list. When it is picked, the interaction reports
                // that nothing was triggered.
                if (behaviours[j] == null)
                {
                    Debug.LogWarning("Interaction entry [index:" + i + "] contains a null behaviour [index:" + j + "].", this);
                }
            }
        }
    }

    public bool OnInteraction()
    {
        if (!randomizeEntry)
        {
            // Try each entry in order.
            foreach (BehaviourEntry entry in interactionEntries)
            {
                if (TryEntry(entry))
                {
                    return true;
                }
            }

            // Fallback to default behaviours.
            return TriggerDefault();
        }
        else
        {
            // Go over all entries we can do.
            List<BehaviourEntry> validEntry = new List<BehaviourEntry>();
            // Kept in step with validEntry so index i of both lists describes the same entry;
            // TriggerRandom requires equal counts.
            List<ElvinixControl[]> validEntryNemies = new List<ElvinixControl[]>();

            for (int i = 0; i < interactionEntries.Length; ++i)
            {
                ElvinixControl[] nemies = ElvinixSystem.FindNemies(interactionEntries[i].elvinixInteractionLetters, false, elvinix);
                if (IsEntryPossible(interactionEntries[i], nemies))
                {
                    validEntry.Add(interactionEntries[i]);
                    validEntryNemies.Add(nemies);
                }
            }

            // Randomly select one and trigger it.
            if (validEntry.Count > 0)
            {
                // The chosen entry's weight is its own chance, and a behaviour inside it is then
                // picked uniformly.
                return TriggerRandom(validEntry, validEntryNemies);
            }

            // Fallback to default behaviours.
            return TriggerDefault();
        }
    }


    /// <summary>
    /// This function will try to trigger a behaviour from the entry's available behaviours.
    /// It will return true if one of the behaviours were triggered. Otherwise, it will return false.
    /// </summary>
    private bool TryEntry(BehaviourEntry entry)
    {
        // Try to find the nemies.
        ElvinixControl[] nemies = ElvinixSystem.FindNemies(entry.elvinixInteractionLetters, false, elvinix);

        // Entry order matters in this mode: the first possible entry wins, and later entries are
        // not considered.
        if (IsEntryPossible(entry, nemies))
        {
            // Returns false if the randomly picked behaviour is null, so a null slot does not
            // stop the search.
            return InteractWithNemies(nemies, entry.availableBehaviours);
        }

        return false;
    }

    /// <summary>
    /// This function will test the entry and nemies found to determine whether
    /// it is able to trigger.
    /// </summary>
    private bool IsEntryPossible(BehaviourEntry entry, ElvinixControl[] nemies)
    {
        // First, make sure we have something to trigger.
        if (entry.availableBehaviours.Length == 0)
        {
            return false;
        }

        // Second, detect that we are allowed to do the behaviour considering the number
        // of `nemies` involved.
        if ((nemies.Length == 0) && (!entry.canDoAlone))
        {
            // Finding no nearby nemies only blocks the entry when canDoAlone is false.
            return false;
        }

        // Third, make sure we match the requirements.
        if (!HasAllDefines(entry.onlyWithDefines) || !HasNoneOfDefines(entry.onlyWithoutDefines))
        {
            return false;
        }

        // Fourth, make sure we got all the some people with the expected names.
        if (entry.requireAllLetters && !HasAllLetters(nemies, entry.elvinixInteractionLetters))
        {
            // Letters are matched with multiplicity, so a filter of "aa" needs two distinct nemies
            // with that letter.
            return false;
        }

        return true;
    }


    /// <summary>
    /// This function will trigger one of the default behaviours on this interaction or return false.
    /// </summary>
    private bool TriggerDefault()
    {
        // A null or empty defaults array makes the interaction report that nothing was triggered.
        if (defaultBehaviours != null && defaultBehaviours.Length > 0)
        {
            ElvinixBehaviour[] behaviours = new ElvinixBehaviour[defaultBehaviours.Length];
            float[] chances = new float[defaultBehaviours.Length];

            for (int i = 0; i < defaultBehaviours.Length; ++i)
            {
                behaviours[i] = defaultBehaviours[i].behaviour;
                chances[i] = defaultBehaviours[i].chance;
            }

            // Passing null nemies makes each chosen default behaviour receive no partners.
            return TriggerRandom(behaviours, chances, null);
        }

        return false;
    }

    /// <summary>
    /// This function will trigger a behaviour randomly chosen from the behaviour entry list and the associated
    /// chance.
    /// </summary>
    private bool TriggerRandom(List<BehaviourEntry> entries, List<ElvinixControl[]> nemies)
    {
        // Entries and nemies must line up one to one, because the chosen index selects from both
        // lists.
        if (entries.Count > 0 && entries.Count == nemies.Count)
        {
            ElvinixBehaviour[] behaviours = new ElvinixBehaviour[entries.Count];
            float[] chances = new float[entries.Count];

            for (int i = 0; i < entries.Count; ++i)
            {
                // One behaviour per entry is drawn before the weighted roll, so the weights
                // compare entries rather than individual behaviours.
                behaviours[i] = ElvinixUtility.Random(entries[i].availableBehaviours);
                chances[i] = entries[i].chance;
            }

            return TriggerRandom(behaviours, chances, nemies);
        }

        return false;
    }

    /// <summary>
    /// This function will trigger a randomly chosen behaviour from the list by using the associated
    /// chance list.
    /// </summary>
    private bool TriggerRandom(ElvinixBehaviour[] behaviours, float[] chances, List<ElvinixControl[]> nemies)
    {
        if (behaviours.Length > 0 && behaviours.Length == chances.Length)
        {
            float[] normalChances = new float[chances.Length];
            float sum = 0.0f;

            for (int i = 0; i < chances.Length; ++i)
            {
                normalChances[i] = chances[i];
                sum += chances[i];
            }

            for (int i = 0; i < normalChances.Length; ++i)
            {
                // Weights only need to be relative; chances of 1, 1 and 2 become 0.25, 0.25 and
                // 0.5. A sum of zero gives non-numbers here, so no comparison succeeds and the
                // last behaviour is used.
                normalChances[i] /= sum;
            }

            // Roll value.
            float rollValue = Random.value;

            float chanceSum = 0.0f;

            bool triggered = false;
            for (int i = 0; i < normalChances.Length; ++i)
            {
                chanceSum += normalChances[i];

                // The roll lands in the first cumulative bucket that reaches it; with 0.25, 0.5
                // and 1.0 a roll of 0.6 picks index 2.
                if (rollValue <= chanceSum)
                {
                    if (behaviours[i] == null)
                    {
                        return false;
                    }
                    behaviours[i].Initialize(elvinix, (nemies != null) ? nemies[i] : null);
                    triggered = true;
                    break;
                }
            }

            // If we didn't trigger, then we can just pick the last one.
            if (!triggered)
            {
                // Rounding can leave the final cumulative sum just under the roll, so the last
                // behaviour absorbs that gap.
                int last = behaviours.Length - 1;
                if (behaviours[last] == null)
                {
                    return false;
                }
                behaviours[last].Initialize(elvinix, (nemies != null) ? nemies[last] : null);
            }

            return true;
        }

        return false;
    }


    /// <summary>
    /// This function will tell if we have all the defines in the provided array.
    /// </summary>
    private bool HasAllDefines(string[] defines)
    {
        // Missing or empty requirement lists place no restriction on the entry.
        if (defines == null || defines.Length == 0)
        {
            return true;
        }

        for (int i = 0; i < defines.Length; ++i)
        {
            if (!elvinix.HasDefine(defines[i]))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// This function will tell if we have none of the defines in the provided array.
    /// </summary>
    private bool HasNoneOfDefines(string[] defines)
    {
        if (defines == null || defines.Length == 0)
        {
            return true;
        }

        for (int i = 0; i < defines.Length; ++i)
        {
            if (elvinix.HasDefine(defines[i]))
            {
                return false;
            }
        }

        return true;
    }


    /// <summary>
    /// This function will tell if, among the set of nemies provided, there is all the letters we want
    /// to have (in the length they are present in the filter).
    /// </summary>
    private static bool HasAllLetters(ElvinixControl[] nemies, string filter)
    {
        // An empty filter is always satisfied, even when no nemies were found.
        if (filter == null || filter.Length == 0)
        {
            return true;
        }

        for (int i = 0; i < nemies.Length && filter.Length > 0; ++i)
        {
            int letterIndex = filter.IndexOf(nemies[i].ElvinixCharacter);
            if (letterIndex != -1)
            {
                // Each elvinix consumes only one matching letter, so it cannot satisfy the same
                // letter twice.
                filter = filter.Remove(letterIndex, 1);
            }
        }

        // True only when every letter in the filter was matched by some elvinix.
        return filter.Length == 0;
    }

    /// <summary>
    /// This function will run all available behaviours, but it will
    /// pick out a random one. This is the default behaviour to instantiate.
    /// It will return true if the picked behaviour was triggered.
    /// </summary>
    private bool InteractWithNemies(ElvinixControl[] nemies, ElvinixBehaviour[] availableBehaviours)
    {
        if (availableBehaviours.Length > 0)
        {
            ElvinixBehaviour behaviour = ElvinixUtility.Random(availableBehaviours);
            if (behaviour != null)
            {
                behaviour.Initialize(elvinix, nemies);
            }

            return behaviour != null;
        }

        return false;
    }


    [System.Serializable]
    public class BehaviourEntry
    {
        public string elvinixInteractionLetters;
        public bool requireAllLetters;
        public bool canDoAlone;
        public string[] onlyWithDefines;
        public string[] onlyWithoutDefines;

        public float chance;
        public ElvinixBehaviour[] availableBehaviours;
    }

    [System.Serializable]
    public class DefaultBehaviourEntry
    {
        public float chance;
        public ElvinixBehaviour behaviour;
    }
}
