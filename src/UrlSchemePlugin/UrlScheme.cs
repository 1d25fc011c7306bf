using UnityEngine;

namespace UrlSchemePlugin
{
    /// <summary>
    /// URL scheme.
    /// </summary>
    public class UrlScheme
    {
        /// <summary>
        /// URL scheme initialization.
        /// </summary>
        public static void Initialize()
        {
        }

        /// <summary>
        /// Returns a string with the passed in launcher message.
        /// </summary>
        /// <returns>Message string.</returns>
        public static string GetLauncherMessage()
        {
            // Each call builds a fresh Java class handle; these calls only work on an Android
            // player with the plugin activity present.
            AndroidJavaClass pluginActivityClass = new AndroidJavaClass("com.galdevel.urlschemeplugin.UrlSchemePluginActivity");
            return pluginActivityClass.CallStatic<string>("GetLauncherMessage");
        }

        /// <summary>
        /// Indicates if the URL query can be opened on the device.
        /// </summary>
        /// <param name="urlQuery">URL query to test.</param>
        /// <returns>Bool true if URL query can be opened.</returns>
        public static bool HasInstalled(string urlQuery)
        {
            AndroidJavaClass pluginActivityClass = new AndroidJavaClass("com.galdevel.urlschemeplugin.UrlSchemePluginActivity");
            // The launcher identifier is passed as is to the Java side.
            return pluginActivityClass.CallStatic<bool>("IsInstalled",
                urlQuery);
        }

        /// <summary>
        /// Open the belly launcher application and pass it a message.
        /// </summary>
        /// <param name="urlQuery">URL query for the launcher application.</param>
        /// <param name="message">Message to pass to the launcher application.</param>
        /// <returns>Bool true if the launcher application could be opened.</returns>
        public static bool OpenLauncher(string urlQuery, string message)
        {
            // ExitMenu discards the returned bool, so a launcher that fails to open is not
            // reported.
            AndroidJavaClass pluginActivityClass = new AndroidJavaClass("com.galdevel.urlschemeplugin.UrlSchemePluginActivity");
            return pluginActivityClass.CallStatic<bool>("OpenLauncher",
                urlQuery, message);
        }
    }
}
