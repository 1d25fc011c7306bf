using System.Collections.Generic;

namespace Analytics
{
    /// <summary>
    /// Class containing analytics event data for Unity Analytics.
    /// </summary>
    public sealed class AnalyticsEventData
    {
        /// <summary>
        /// Internal dictionary containing the data.
        /// </summary>
        Dictionary<string, object> data = new Dictionary<string, object>();

        /// <summary>
        /// Gets the count of data in this instance.
        /// </summary>
        public int Count { get { return this.data.Count; } }

        /// <summary>
        /// Gets a dictionary with the key string and the value object.
        /// </summary>
        internal Dictionary<string, object> InternalData { get { return this.data; } }

        /// <summary>
        /// Clears all the data.
        /// </summary>
        public void Clear()
        {
            // Used by the pool so a recycled object starts with no entries.
            data.Clear();
        }

        /// <summary>
        /// Adds the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void Add(string key, int value)
        {
            // Add throws on a duplicate key; the Set methods overwrite instead.
            data.Add(key, value);
        }

        /// <summary>
        /// Adds the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void Add(string key, float value)
        {
            data.Add(key, value);
        }

        /// <summary>
        /// Adds the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void Add(string key, bool value)
        {
            data.Add(key, value);
        }

        /// <summary>
        /// Adds the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void Add(string key, string value)
        {
            data.Add(key, value);
        }

        /// <summary>
        /// Sets the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void Set(string key, int value)
        {
            // Set adds the key or replaces its value, never throwing on duplicates.
            data[key] = value;
        }

        /// <summary>
        /// Sets the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void Set(string key, float value)
        {
            data[key] = value;
        }

        /// <summary>
        /// Sets the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void Set(string key, bool value)
        {
            data[key] = value;
        }

        /// <summary>
        /// Sets the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void Set(string key, string value)
        {
            data[key] = value;
        }

        /// <summary>
        /// Removes the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        public void Remove(string key)
        {
            // Removing a missing key does nothing.
            data.Remove(key);
        }
    }
}
