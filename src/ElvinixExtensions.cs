/*
 * Provides a depth-first search for a transform by name, with an optional depth limit, and an
 * inclusive range test for floats. Each search checks the target first, then each child in index
 * order, and returns the first match or null.
 */
using UnityEngine;

public static class ElvinixExtensions
{
    public static Transform Search(this Transform target, string name)
    {
        if (target.name == name) return target;

        for(int i = 0; i < target.childCount; i++)
        {
            Transform result = Search(target.GetChild(i), name);
            if (result != null)
                return result;
        }

        return null;
    }

    /// <summary>
    /// traverseSteps counts levels below the children. With 0 it checks the target and its direct
    /// children; with 1 it also reaches grandchildren. A negative value still checks the target
    /// itself.
    /// </summary>
    public static Transform Search(this Transform target, string name, int traverseSteps)
    {
        if (target.name == name) return target;
        if (traverseSteps < 0) return null;

        for (int i = 0; i < target.childCount; i++)
        {
            Transform result = Search(target.GetChild(i), name, traverseSteps-1);
            if (result != null)
                return result;
        }

        return null;
    }

    /// <summary>
    /// Both bounds are inclusive; when min &gt; max the result is always false.
    /// </summary>
    public static bool RangeOf(this float value, float min, float max)
    {
        return (value >= min && value <= max);
    }
}
