/*
 * Builds a custom analytics event from two parallel script input arrays, keys and values, and
 * sends it through AnalyticsAPI, writing the success flag to the result port. The event data
 * object is taken from AnalyticsAPI's pool, and SendEvent puts it back after sending, so each run
 * borrows one instance and returns it. A pair with a null or empty key, a null value or an
 * unsupported type is logged and skipped, and the remaining pairs are still sent.
 */
using CalmScript;
using Analytics;

namespace Analytics.ScriptingNodes
{
    /// <summary>
    /// Sends an analytics event.
    /// </summary>
    [ScriptNode("Actions/Analytics/Analytics Send Event", "Sends an event through into the Analytics.", UnityDocsFunction = "Analytics.Analytics.CustomEvent")]
    public sealed class AnalyticsSendEventScriptAction : ScriptAction
    {
        /// <summary>
        /// The event name.
        /// </summary>
        [ScriptPort("eventName", "The event name.")]
        InputPort<string> eventName = new InputPort<string>();

        /// <summary>
        /// The parameter keys.
        /// </summary>
        [ScriptPort("parameterKeys", "The parameter keys.")]
        ArrayInputPort<string> parameterKeys = new ArrayInputPort<string>();

        /// <summary>
        /// The parameter values.
        /// </summary>
        [ScriptPort("parameterValues", "The parameter values. Must be the same count of items as the keys.")]
        ArrayInputPort<object> parameterValues = new ArrayInputPort<object>();

        /// <summary>
        /// The result.
        /// </summary>
        [ScriptPort("result", "If successful.")]
        OutputPort<bool> result = new OutputPort<bool>();

        /// <summary>
        /// Ons the executed.
        /// </summary>
        protected override void OnExecuted()
        {
            // Both arrays are read before any check. A null array or a length mismatch skips the
            // send and reports false.
            string[] temp_eventKeyArr = parameterKeys.GetValue();
            object[] temp_eventValueArr = parameterValues.GetValue();

            // For example, three keys with two values fail this test, so nothing is borrowed from
            // the pool and nothing is sent.
            if (temp_eventKeyArr != null && temp_eventValueArr != null &&
                temp_eventValueArr.Length == temp_eventKeyArr.Length)
            {
                // Get a new (recycled?) event data object.
                AnalyticsEventData evData = AnalyticsAPI.GetEvent();

                // Index i pairs keys[i] with values[i]. The equal-length check above keeps both
                // reads in range.
                for (int i = 0; i < temp_eventKeyArr.Length; i++)
                {
                    string key = temp_eventKeyArr[i];
                    object val = temp_eventValueArr[i];

                    // An empty key or a null value goes to the else branch, and the loop moves on
                    // to the next pair.
                    if (!string.IsNullOrEmpty(key) && val != null)
                    {
                        // Only int, float, bool and string are accepted; double, long and others
                        // are rejected. A repeated key keeps its last value.
                        if (val is int)
                        {
                            // Set is used rather than Add, because Dictionary.Add would throw on
                            // the second occurrence of a key.
                            evData.Set(key, (int)val);
                        }
                        else if (val is float)
                        {
                            evData.Set(key, (float)val);
                        }
                        else if (val is bool)
                        {
                            evData.Set(key, (bool)val);
                        }
                        else if(val is string)
                        {
                            evData.Set(key, val as string);
                        }
                        else
                        {
                            // val cannot be null here because the outer test excluded it. This
                            // pair is dropped, but the event is still sent with the others.
                            LogError("Unsupported parameter value at index[" + i + "]: " + val.GetType().FullName);
                        }
                    }
                    else
                    {
                        LogError("The key and/or value has not set to a proper value.");
                    }
                }

                // Send the event.
                this.result.Value = AnalyticsAPI.SendEvent(this.eventName, evData);
            }
            else
            {
                // Invalid arrays report failure without contacting analytics.
                this.result.Value = false;
            }

            // Reached on every path, so the node completes even when sending fails.
            base.SetAsDone();
        }
    }
}
