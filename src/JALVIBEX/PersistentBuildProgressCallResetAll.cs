using UnityEngine;
using CalmScript;

using JALVIBEX;


namespace JALVIBEX
{
    /// <summary>
    /// Calls the Reset All in Persistent Build Progress.
    /// </summary>
    [ScriptNode("Actions/PersistentBuildProgress/PersistentBuildProgress Reset All", "Calls the Reset All in Persistent Build Progress.")]
    public sealed class PersistentBuildProgressCallResetAll : ScriptAction
    {
        /// <see cref="ScriptNode.OnExecuted()"/>
        protected override void OnExecuted()
        {
            // Clears only memory; the saved file stays until the next SaveData.
            PersistentBuildProgress.ResetAll();
            SetAsDone();
        }



    }
}
