/*
 * Starts an online toy code database update check on Start, then polls its status each frame. Once
 * checking and downloading have both stopped, it logs success, failure or up to date and destroys
 * its object.
 */
using UnityEngine;

public class ToyDatabaseOnlineUpdater : MonoBehaviour
{
    [SerializeField] string indexUrl = "https://toys.example/index.json";

    private void Start()
    {
        UpdateDatabase();
    }

    private void Update()
    {
        Toys.OnlineToyDatabase.UpdateStatus();

        if (!Toys.OnlineToyDatabase.IsCheckingForUpdates && !Toys.OnlineToyDatabase.IsDownloading)
        {
            // Outcomes are checked in order: success first, then a non-null DownloadError,
            // otherwise no update was needed.
            if (Toys.OnlineToyDatabase.SuccessfulDownload)
            {
                Debug.Log("Successfully updated the toy code database.");
            }
            else if (Toys.OnlineToyDatabase.DownloadError != null)
            {
                Debug.LogError(string.Format("Failed to download toy code database update: {0}", Toys.OnlineToyDatabase.DownloadError));
            }
            else
            {
                Debug.Log("The toy code database is already up to date.");
            }

            Destroy(gameObject);
        }
    }

    private void UpdateDatabase()
    {
        Toys.OnlineToyDatabase.IndexUrl = indexUrl;

        if (Toys.OnlineToyDatabase.CheckForUpdates())
        {
            Debug.Log("Checking for updates to toy code database...");
            // Kept through scene loads so that polling in Update continues while the check runs.
            DontDestroyOnLoad(this);
        }
        else
        {
            Debug.LogError("Unable to start checking for toy code database updates because an internet connection is not available.");
        }
    }
}
