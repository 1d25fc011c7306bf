using UnityEngine;
using CalmScript;

using JALVIBEX;


namespace JALVIBEX
{
    /// <summary>
    /// Calls the Save Data in Persistent Build Progress.
    /// </summary>
    [ScriptNode("Actions/PersistentBuildProgress/PersistentBuildProgress Save Data", "Calls the Save Data in Persistent Build Progress.")]
    public sealed class PersistentBuildProgressCallSaveData : ScriptAction
    {
        /// <see cref="ScriptNode.OnExecuted()"/>
        protected override void OnExecuted()
        {
            // IO errors are rethrown, so SetAsDone is not reached when saving fails.
            PersistentBuildProgress.SaveData();
            SetAsDone();
        }



    }
}
