using UnityEngine;
using CalmScript;

using JALVIBEX;


namespace JALVIBEX
{
    /// <summary>
    /// Calls the Load Data in Persistent Build Progress.
    /// </summary>
    [ScriptNode("Actions/PersistentBuildProgress/PersistentBuildProgress Load Data", "Calls the Load Data in Persistent Build Progress.")]
    public sealed class PersistentBuildProgressCallLoadData : ScriptAction
    {
        /// <see cref="ScriptNode.OnExecuted()"/>
        protected override void OnExecuted()
        {
            // Replaces all in-memory progress with the file contents, or empties it when no file
            // exists.
            PersistentBuildProgress.LoadData();
            SetAsDone();
        }



    }
}
