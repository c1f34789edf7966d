// Stand-in for the SecuredPlayerPrefs asset (saved settings): plain "key=value" lines in the file
// that BUFFYBOOM_PREFS names, else playerprefs.txt in the working folder, so values survive a restart.
using System;
using System.Collections.Generic;
using System.IO;

public static class SecuredPlayerPrefs
{
    static string FilePath
    {
        get { return Environment.GetEnvironmentVariable("BUFFYBOOM_PREFS") ?? "playerprefs.txt"; }
    }

    static Dictionary<string, int> Load()
    {
        var values = new Dictionary<string, int>();
        if (File.Exists(FilePath))
        {
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] parts = line.Split('=');
                values[parts[0]] = int.Parse(parts[1]);
            }
        }
        return values;
    }

    public static int GetInt(string key)
    {
        int value;
        Load().TryGetValue(key, out value);
        return value;
    }

    public static void SetInt(string key, int value)
    {
        Dictionary<string, int> values = Load();
        values[key] = value;
        var lines = new List<string>();
        foreach (KeyValuePair<string, int> entry in values)
        {
            lines.Add(entry.Key + "=" + entry.Value);
        }
        File.WriteAllLines(FilePath, lines);
    }
}
