/*
 * Script action node that reads a progress name from its input port, marks that name completed in
 * PersistentBuildProgress's in-memory list and then marks itself done; nothing reaches disk until
 * SaveData runs.
 */
using UnityEngine;
using CalmScript;

using JALVIBEX;


namespace JALVIBEX
{
    /// <summary>
    /// Calls the Set Completed in Persistent Build Progress.
    /// </summary>
    [ScriptNode("Actions/PersistentBuildProgress/PersistentBuildProgress Set Completed", "Calls the Set Completed in Persistent Build Progress.")]
    public sealed class PersistentBuildProgressCallSetCompleted : ScriptAction
    {
        [ScriptPort("name", "The name parameter.")]
        InputPort<string> name = new InputPort<string>();




        /// <see cref="ScriptNode.OnExecuted()"/>
        protected override void OnExecuted()
        {
            string name = this.name.GetValue();

            PersistentBuildProgress.SetCompleted(name);
            SetAsDone();
        }
    }
}
