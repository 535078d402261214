/*
 * Stand-in for the Unity engine: the host's side (what the player application and the device do). The console
 * start in example/ and the tests use it to register scene builders, start the first scene, run frames of 1/30 s
 * of game time, feed touches and keys, send the app to the background and back, and quit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 1f / 30f;

        // Every Debug.Log line and every stand-in log goes here (standard output by default).
        public static Action<string> Output = Console.WriteLine;

        public static int ExceptionCount { get; internal set; }

        public static bool Paused { get; private set; }

        public static bool HasQuit { get; private set; }

        public static void Write(string line)
        {
            if (Output != null)
                Output(line);
        }

        // A fresh engine: no objects, no scenes, time 0, prefs read from persistentDataPath.
        public static void Reset(string persistentDataPath, int seed = 1, int width = 1280, int height = 720, SystemLanguage language = SystemLanguage.English)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Engine.Clear();
            Input.Reset();
            Random.InitState(seed);
            Screen.width = width;
            Screen.height = height;
            Application.persistentDataPath = persistentDataPath;
            Application.systemLanguage = language;
            PlayerPrefs.Load();
            ExceptionCount = 0;
            Paused = false;
            HasQuit = false;
        }

        public static void RegisterScene(string name, Action build) { Engine.builders[name] = build; }

        // What the player does at launch: load the first scene of the build.
        public static void Start(string firstScene)
        {
            SceneManagement.SceneManager.LoadScene(firstScene);
            Engine.ProcessSceneOps();
        }

        public static void Frame()
        {
            if (!Paused && !HasQuit)
                Engine.Frame();
        }

        public static void Run(float seconds)
        {
            for (int i = 0, n = Mathf.RoundToInt(seconds / FrameTime); i < n && !HasQuit; i++)
                Frame();
        }

        // A touch seen by the game in the next frame.
        public static void Touch(Vector2 position, TouchPhase phase, int fingerId = 0)
        {
            Input.Queue(new Touch { fingerId = fingerId, position = position, phase = phase });
        }

        public static void Key(KeyCode key) { Input.QueueKey(key); }

        // The app goes to the background (true) or comes back (false).
        public static void Pause(bool paused)
        {
            if (paused == Paused || HasQuit)
                return;
            if (paused)
            {
                Engine.Broadcast("OnApplicationFocus", false);
                Engine.Broadcast("OnApplicationPause", true);
            }
            else
            {
                Engine.Broadcast("OnApplicationPause", false);
                Engine.Broadcast("OnApplicationFocus", true);
            }
            Paused = paused;
        }

        public static void Quit()
        {
            if (HasQuit)
                return;
            Engine.Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
            HasQuit = true;
        }

        // Marks a GameObject built in code as a prefab asset: not in the scene, no lifecycle, only a source for Instantiate.
        public static void MakePrefab(GameObject go) { go.isAsset = true; }

        public static IEnumerable<string> LoadedScenes()
        {
            foreach (Engine.SceneRecord s in Engine.scenes)
                yield return s.name;
        }

        internal static IEnumerable<T> Live<T>() where T : Component { return Engine.LiveOf<T>(); }
    }
}
