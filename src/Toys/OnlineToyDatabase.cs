using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace Toys
{
    /// <summary>
    /// Keeps the toy-code database up to date from the toy server. CheckForUpdates fetches the index
    /// at IndexUrl; when the index names a newer database than the one saved in persistentDataPath, it
    /// is downloaded and saved there. UpdateStatus, called every frame, moves the status on.
    /// </summary>
    public static class OnlineToyDatabase
    {
        private const string DatabaseFileName = "toycodes.json";

        private static readonly HttpClient client = new HttpClient();

        private static Task<string> indexRequest;
        private static Task downloadRequest;
        private static string databasePath;

        public static string IndexUrl { get; set; }
        public static bool IsCheckingForUpdates { get; private set; }
        public static bool IsDownloading { get; private set; }
        public static bool SuccessfulDownload { get; private set; }
        public static string DownloadError { get; private set; }

        /// <summary>
        /// The index names the newest database version and where to download it, relative to the index.
        /// </summary>
        [Serializable]
        private class Index
        {
            public int version;
            public string database;
        }

        [Serializable]
        private class DatabaseVersion
        {
            public int version;
        }

        /// <summary>
        /// Starts the check; false when there is no internet connection or a check is still running.
        /// The outcome of an earlier check is cleared first.
        /// </summary>
        public static bool CheckForUpdates()
        {
            if (IsCheckingForUpdates || IsDownloading)
            {
                return false;
            }

            SuccessfulDownload = false;
            DownloadError = null;
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                return false;
            }

            databasePath = Path.Combine(Application.persistentDataPath, DatabaseFileName);
            IsCheckingForUpdates = true;
            indexRequest = client.GetStringAsync(IndexUrl);
            return true;
        }

        public static void UpdateStatus()
        {
            if (IsCheckingForUpdates && indexRequest.IsCompleted)
            {
                IsCheckingForUpdates = false;
                if (!indexRequest.IsCompletedSuccessfully)
                {
                    DownloadError = ErrorOf(indexRequest);
                    return;
                }

                Index index = JsonUtility.FromJson<Index>(indexRequest.Result);
                if (index.version > SavedVersion())
                {
                    IsDownloading = true;
                    downloadRequest = Download(new Uri(new Uri(IndexUrl), index.database), databasePath);
                }
            }
            else if (IsDownloading && downloadRequest.IsCompleted)
            {
                IsDownloading = false;
                if (downloadRequest.IsCompletedSuccessfully)
                {
                    SuccessfulDownload = true;
                }
                else
                {
                    DownloadError = ErrorOf(downloadRequest);
                }
            }
        }

        /// <summary>
        /// Why a request failed; a request that timed out is cancelled rather than faulted.
        /// </summary>
        private static string ErrorOf(Task request)
        {
            return request.Exception != null ? request.Exception.GetBaseException().Message : "The request timed out.";
        }

        private static int SavedVersion()
        {
            if (!File.Exists(databasePath))
            {
                return 0;
            }
            return JsonUtility.FromJson<DatabaseVersion>(File.ReadAllText(databasePath)).version;
        }

        private static async Task Download(Uri url, string path)
        {
            string database = await client.GetStringAsync(url);
            File.WriteAllText(path, database);
        }
    }
}
