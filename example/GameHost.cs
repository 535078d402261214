using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using AppodealAds.Unity.Api;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// The host's part: boots the engine stand-in with the scene builders and runs the host commands (also used by the tests).
public static class GameHost
{
    public static void Boot(string dataDir, int seed = 1, int width = 1280, int height = 720, SystemLanguage lang = SystemLanguage.English)
    {
        Host.Reset(dataDir, seed, width, height, lang);
        Scenes.Register();
        Host.Start(Scenes.First);
    }

    public static void Command(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        try
        {
            switch (words[0])
            {
                case "wait": Wait(Number(words[1])); break;
                case "tap": Hold(Target(words.Skip(1).ToArray()), 0f); break;
                case "hold": Hold(Target(words.Skip(1).Take(words.Length - 2).ToArray()), Number(words[words.Length - 1])); break;
                case "click": Click(words[1], words.Length > 2 ? string.Join(" ", words.Skip(2)) : null); break;
                case "slide": Slide(Find(string.Join(" ", words.Skip(1).Take(words.Length - 2))).GetComponent<Slider>(), Number(words[words.Length - 1])); break;
                case "fill": Appodeal.hasFill = words[1] == "on"; break;
                case "key": Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); Host.Frame(); break;
                case "pause": Host.Pause(true); break;
                case "resume": Host.Pause(false); break;
                case "look": Look(); break;
                case "quit": Host.Quit(); break;
                default: Host.Write("host: unknown command " + words[0]); break;
            }
        }
        catch (Exception e)
        {
            Host.Write("host: " + line + ": " + e.Message);
        }
    }

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    // While the app is in the background no frame runs, but the device's clock goes on.
    public static void Wait(float seconds)
    {
        if (Host.Paused)
            Thread.Sleep((int)(seconds * 1000));
        else
            Host.Run(seconds);
    }

    public static void Hold(Vector2 point, float seconds)
    {
        Host.Touch(point, TouchPhase.Began);
        Host.Frame();
        for (int i = 0; i < Mathf.RoundToInt(seconds / Host.FrameTime); i++)
        {
            Host.Touch(point, TouchPhase.Stationary);
            Host.Frame();
        }
        Host.Touch(point, TouchPhase.Ended);
        Host.Frame();
    }

    // The player moves a slider: its value, then what the scene wired to its change.
    static void Slide(Slider slider, float value)
    {
        slider.value = value;
        slider.onValueChanged.Invoke(value);
    }

    public static void Tap(string target) { Hold(Target(target.Split(' ')), 0f); }

    static Vector2 Target(string[] words)
    {
        if (words.Length == 2 && float.TryParse(words[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x))
            return new Vector2(x, Number(words[1]));
        return ScreenPoint(Find(string.Join(" ", words)));
    }

    // An active object of that name, else an inactive one under an active object.
    public static GameObject Find(string name)
    {
        Transform[] active = Object.FindObjectsOfType<Transform>();
        foreach (Transform t in active.Concat(active.SelectMany(a => a.GetComponentsInChildren<Transform>(true))))
            if (t.name == name)
                return t.gameObject;
        throw new ArgumentException("no object named " + name);
    }

    // The screen point of an object's collider or renderer, seen by the camera of its scene (else the main camera).
    public static Vector2 ScreenPoint(GameObject go)
    {
        Collider c3 = go.GetComponent<Collider>();
        Collider2D c2 = go.GetComponent<Collider2D>();
        Renderer r = go.GetComponent<Renderer>();
        Vector3 center = c3 != null ? c3.bounds.center : c2 != null ? c2.bounds.center : r != null ? r.bounds.center : go.transform.position;
        return CameraOf(go).WorldToScreenPoint(center);
    }

    static Camera CameraOf(GameObject go)
    {
        foreach (Camera cam in Camera.allCameras)
            if (cam.gameObject.scene.handle == go.scene.handle)
                return cam;
        return Camera.main != null ? Camera.main : Camera.allCameras[0];
    }

    // The components whose public methods the game's UI buttons call.
    static readonly Type[] UiTypes = { typeof(PopUp), typeof(AbstractMenu), typeof(MainMenuHelper), typeof(GUIController), typeof(CardsPuzzle) };

    // What a UI button does: a public method of the active component of that type.
    public static object Click(string typeAndMethod, string arg = null)
    {
        string[] parts = typeAndMethod.Split('.');
        Type type = typeof(GameController).Assembly.GetType(parts[0]);
        if (type == null || !UiTypes.Any(t => t.IsAssignableFrom(type)))
            throw new ArgumentException("no UI button calls " + parts[0]);
        MonoBehaviour target = Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(type.IsInstanceOfType)
            ?? throw new ArgumentException("no active " + parts[0]);
        MethodInfo method = type.GetMethods().First(m => m.Name == parts[1] && m.GetParameters().Length <= 1
            && (arg == null || m.GetParameters().Length == 1));
        object[] args = method.GetParameters().Select(p => Argument(p.ParameterType, arg)).ToArray();
        return method.Invoke(target, args);
    }

    static object Argument(Type type, string arg)
    {
        if (arg == null)
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        if (type == typeof(GameObject))
            return Find(arg);
        if (type.IsEnum)
            return Enum.Parse(type, arg, true);
        return Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
    }

    // The sprite an object shows, when it is not named like the object: " [LogoRussian]".
    static string SpriteOf(GameObject go)
    {
        SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
        Image image = go.GetComponent<Image>();
        Sprite sprite = sr != null ? sr.sprite : image != null ? image.sprite : null;
        return sprite == null || go.name.StartsWith(sprite.name) ? string.Empty : " [" + sprite.name + "]";
    }

    // The screen stand-in: what each camera shows, the texts of the UI, open popups, level and menu.
    public static void Look()
    {
        GameController gc = GameController.Instance;
        MainMenuHelper helper = Object.FindObjectOfType<MainMenuHelper>();
        string state = "look: scenes " + string.Join(", ", Host.LoadedScenes());
        if (gc != null && gc.level != null)
            state += "; level " + gc.level.SceneName + " (" + gc.gameState + ")";
        if (helper != null)
            state += "; menu " + helper.menuShow;
        foreach (AbstractMenu.MenuListID id in Enum.GetValues(typeof(AbstractMenu.MenuListID)))
            if (AbstractMenu.GetMenu(id) != null && AbstractMenu.GetMenu(id).gameObject.activeInHierarchy)
                state += "; ui " + id;
        Host.Write(state);
        foreach (Camera cam in Camera.allCameras)
        {
            List<string> seen = new List<string>();
            foreach (Transform t in Object.FindObjectsOfType<Transform>())
            {
                GameObject go = t.gameObject;
                if (go.GetComponent<Collider>() == null && go.GetComponent<Collider2D>() == null && go.GetComponent<Renderer>() == null)
                    continue;
                Vector3 p = cam.WorldToScreenPoint(go.transform.position);
                if (p.z > 0 && p.x >= 0 && p.y >= 0 && p.x <= Screen.width && p.y <= Screen.height)
                    seen.Add(go.name + SpriteOf(go) + " (" + Mathf.RoundToInt(p.x) + ", " + Mathf.RoundToInt(p.y) + ")");
            }
            Host.Write("camera " + cam.name + ": " + string.Join(", ", seen.Take(40)) + (seen.Count > 40 ? ", ... " + (seen.Count - 40) + " more" : ""));
        }
        IEnumerable<string> texts = Object.FindObjectsOfType<Text>().Where(t => !string.IsNullOrEmpty(t.text)).Select(t => t.name + " \"" + t.text + "\"");
        Host.Write("texts: " + string.Join(", ", texts));
        Host.Write("images: " + string.Join(", ", Object.FindObjectsOfType<Image>().Where(i => i.sprite != null).Select(i => i.name + " [" + i.sprite.name + "]")));
        Host.Write("popups: " + string.Join(", ", Object.FindObjectsOfType<PopUp>().Where(p => p.IsShowed).Select(p => p.name)));
    }
}
