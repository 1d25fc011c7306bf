/*
 * Script action node that reads a progress name from its input port, asks PersistentBuildProgress
 * whether that name is marked completed, writes the answer to its bool output port and then marks
 * itself done.
 */
using UnityEngine;
using CalmScript;

using JALVIBEX;


namespace JALVIBEX
{
    /// <summary>
    /// Calls the Is Completed in Persistent Build Progress.
    /// </summary>
    [ScriptNode("Actions/PersistentBuildProgress/PersistentBuildProgress Is Completed", "Calls the Is Completed in Persistent Build Progress.")]
    public sealed class PersistentBuildProgressCallIsCompleted : ScriptAction
    {
        [ScriptPort("name", "The name parameter.")]
        InputPort<string> name = new InputPort<string>();

        [ScriptPort("result", "The return value.")]
        OutputPort<bool> result = new OutputPort<bool>();



        /// <see cref="ScriptNode.OnExecuted()"/>
        protected override void OnExecuted()
        {
            string name = this.name.GetValue();

            // Names that were never set give false.
            result.Value = PersistentBuildProgress.IsCompleted(name);
            SetAsDone();
        }
    }
}
