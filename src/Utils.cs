using System.IO;
using UnityEngine;

public static class Utils
{
    // The text of a data file: the TextAsset at that Resources path (no extension), or else the
    // file path + ext under the persistent data folder.
    public static string ReadFile(string path, bool fromResources, string ext)
    {
        if (fromResources)
            return Resources.Load<TextAsset>(path).text;
        return File.ReadAllText(Path.Combine(Application.persistentDataPath, path + ext));
    }
}
