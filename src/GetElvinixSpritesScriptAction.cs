using System;
using System.Collections.Generic;
using System.Linq;
using CalmScript;
using UnityEngine;

/// <summary>
/// Returns all sprites for a specific text.
/// </summary>
[ScriptNode("Actions/Story/Get Elvinix Sprites", "Returns all sprites for a specific text.")]
public class GetElvinixSpritesScriptAction : ScriptAction
{
    /// <summary>
    /// The text.
    /// </summary>
    [ScriptPort("text", "The text.")]
    InputPort<string> text = new InputPort<string>();

    /// <summary>
    /// If the sprite should be filled.
    /// </summary>
    [ScriptPort("filled", "If filled (otherwise empty).")]
    InputPort<bool> filled = new InputPort<bool>(true);

    /// <summary>
    /// If the same elvinix (letter) can be multiple times.
    /// </summary>
    [ScriptPort("allowDuplicates", "If duplicates are allowed.")]
    InputPort<bool> allowDuplicates = new InputPort<bool>(false);

    /// <summary>
    /// If the sprites are sorted alphabetically by letter. ("CAB" -> A,B,C)
    /// An alternative option is that the order goes by apperance in the text. ("CAB" -> C,A,B)
    /// The elvinixBookSpread node sorts the sprites alphabetically so this node is sorting fine, use it out of the box.
    /// </summary>
    [ScriptPort("sorted", "If the sprites are sorted by letter.")]
    InputPort<bool> sorted = new InputPort<bool>(true);

    /// <summary>
    /// The sprites.
    /// </summary>
    [ScriptPort("sprites", "The output sprite array.")]
    OutputPort<Sprite[]> sprites = new OutputPort<Sprite[]>();

    /// <summary>
    /// Ons the executed.
    /// </summary>
    protected override void OnExecuted()
    {
        string str = text.GetValue();
        bool fill = filled.GetValue();
        bool duplicates = allowDuplicates.GetValue();
        bool sort = sorted.GetValue();

        // Validate it.
        ElvinixDatabase db = ElvinixSystem.ElvinixDB;

        // With no database or no text the output is null rather than an empty array.
        if (db != null && str != null)
        {
            List<Sprite> result = new List<Sprite>();
            List<char> usedLetters = new List<char>();

            // Loop through the string to get the letters.
            for (int i = 0; i < str.Length; i++)
            {
                // Upper-casing first makes "a" and "A" the same letter; anything outside A to Z is
                // dropped.
                char c = Char.ToUpper(str[i]);
                if (c >= 'A' && c <= 'Z')
                {
                    // Without duplicates, "ABBA" keeps A,B; with duplicates it keeps A,B,B,A.
                    if (duplicates || !usedLetters.Contains(c))
                    {
                        usedLetters.Add(c);
                    }
                }
            }

            if (sort)
            {
                // Sorting happens after duplicate filtering, so duplicates end up next to each
                // other.
                usedLetters.Sort(delegate (char x, char y)
                    {
                        return x.CompareTo(y);
                    });
            }
            
            // Loop through the used letters to get the sprites for those.
            for (int i = 0; i < usedLetters.Count; i++)
            {
                char c = usedLetters[i];
                Sprite s;
                
                // Assumes the enum lists the letters in order from A at zero; 'C' maps to value 2.
                ElvinixTypes type = (ElvinixTypes)(c - 'A');
                if (fill)
                {
                    s = db.GetFilledSprite(type);
                }
                else
                {
                    s = db.GetEmptySprite(type);
                }

                // Null sprites from the database are added too, so the array length equals the
                // letter count.
                result.Add(s);
            }

            this.sprites.Value = result.ToArray();
        }
        else
        {
            this.sprites.Value = null;
        }

        SetAsDone();
    }
}
