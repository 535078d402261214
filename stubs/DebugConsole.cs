// Stand-in for the on-screen debug console: its lines go to the log, with their type.
using UnityEngine;

public static class DebugConsole
{
    public static void Log(string text, string type)
    {
        Debug.Log("[console " + type + "] " + text);
    }
}
