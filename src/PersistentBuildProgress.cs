/*
 * Keeps a static list of named completion flags and mirrors it to a text file under
 * Application.persistentDataPath. SetCompleted and IsCompleted look names up in order, ResetAll
 * empties the list, SaveData writes one name:flag line per entry, and LoadData replaces the list
 * from that file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class PersistentBuildProgress
{
    /// <summary>
    /// One named flag; entries match by exact, case-sensitive string equality.
    /// </summary>
    internal class ProgressData
    {
        public string name;
        public bool completed;
    }

    static List<ProgressData> progress = new List<ProgressData>();


    public static void SetCompleted(string name)
    {
        // An existing entry for the name is reused, so repeated calls do not add more entries.
        ProgressData found = progress.Find(x => x.name == name);
        if (found != null)
        {
            found.completed = true;
        }
        else
        {
            ProgressData pd = new ProgressData();
            pd.name = name;
            pd.completed = true;
            progress.Add(pd);
        }
    }

    public static bool IsCompleted(string name)
    {
        // Names that were never set, or were cleared by ResetAll, read as false.
        bool completed = false;

        ProgressData found = progress.Find(x => x.name == name);
        if (found != null)
        {
            completed = found.completed;
        }

        return completed;
    }

    public static void ResetAll()
    {
        progress.Clear();
    }

    public static void SaveData()
    {
        string savePath = string.Format("{0}/savedata.save", Application.persistentDataPath);

        // Save it
        try
        {
            // FileMode.Create truncates any existing file, so the file holds just the current
            // list; a completed entry named level1 is written as level1:1.
            using (StreamWriter stream = new StreamWriter(
                File.Open(savePath, FileMode.Create)))
            {
                for (int i = 0; i < progress.Count; ++i)
                {
                    string line = string.Format("{0}:{1}",
                        progress[i].name,
                        (progress[i].completed == true ? 1 : 0));
                    stream.WriteLine(line);
                }
            }
        }
        catch (IOException exc)
        {
            Debug.LogException(exc);
            // The exception is logged and then passed on to the caller.
            throw exc;
        }
    }

    public static void LoadData()
    {
        // Entries are read into a separate list, so an IOException while reading leaves the
        // current progress untouched; a missing file leaves the list empty after the swap below.
        List<ProgressData> res = new List<ProgressData>();

        string savePath = string.Format("{0}/savedata.save", Application.persistentDataPath);
        // Do we have it?
        if (File.Exists(savePath))
        {
            try
            {
                using (StreamReader stream = new StreamReader(
                    File.OpenRead(savePath)))
                {
                    while (stream.Peek() > 0)
                    {
                        string line = stream.ReadLine();

                        string[] split = line.Split(new char[] { ':' });
                        // Lines that do not split into exactly two parts, such as a name that
                        // contains ':', are logged and skipped.
                        if (split.Length == 2)
                        {
                            ProgressData pd = new ProgressData();
                            pd.name = split[0];
                            // Any number above zero counts as completed: "2" reads as true, "0" as
                            // false.
                            pd.completed = int.Parse(split[1]) > 0;
                            res.Add(pd);
                        }
                        else
                        {
                            Debug.LogWarning(string.Format("unknown or corrupt save data ({0})",
                                line));
                        }
                    }
                }
            }
            catch (IOException exc)
            {
                Debug.LogException(exc);
                throw exc;
            }
        }

        progress.Clear();
        progress.AddRange(res);
        Debug.Log(string.Format("Progression count after loading: {0}", progress.Count));
    }
}
