/*
 * Holds the display strings for the device language, loaded once when the singleton is set up.
 * GetStr looks up a key and returns the key itself when no string is found.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalizationController : Singleton<LocalizationController>
{
    private Dictionary<string, string> strings = new Dictionary<string, string>();

    public string SystemLang
    {
        get { return Application.systemLanguage.ToString(); }
    }

    void Awake()
    {
        InitInstance();
    }

    // Strings of the system language, English when that language has none: one "KEY=text" a line.
    public override void AfterInitInstance()
    {
        TextAsset asset = Resources.Load<TextAsset>("Localization/" + SystemLang);
        if (asset == null)
            asset = Resources.Load<TextAsset>("Localization/English");

        foreach (string line in asset.text.Split('\n'))
        {
            int eq = line.IndexOf('=');
            // eq > 0 skips lines with no '=' and lines that start with one. A later duplicate key
            // overwrites an earlier one. The value keeps its leading spaces and loses a trailing
            // \r, and a literal \n becomes a line break.
            if (eq > 0)
                strings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).TrimEnd('\r').Replace("\\n", "\n");
        }
    }

    public string GetStr(string key)
    {
        string value;
        return strings.TryGetValue(key, out value) ? value : key;
    }
}
