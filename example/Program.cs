using System;
using System.IO;
using UnityEngine;

// The start: does what the engine's player would do (load the first scene, run frames) and reads host commands.
public static class Program
{
    public static int Main(string[] args)
    {
        int seed = 1, width = 1280, height = 720;
        string data = Path.Combine(Environment.CurrentDirectory, "save");
        SystemLanguage lang = SystemLanguage.English;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            string value = args[i + 1];
            switch (args[i])
            {
                case "--seed": seed = int.Parse(value); break;
                case "--data": data = Path.GetFullPath(value); break;
                case "--lang": lang = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), value, true); break;
                case "--size":
                    string[] wh = value.Split('x');
                    width = int.Parse(wh[0]);
                    height = int.Parse(wh[1]);
                    break;
                default:
                    Console.Error.WriteLine("usage: [--seed N] [--data DIR] [--lang English|Russian] [--size WxH]");
                    return 2;
            }
        }

        GameHost.Boot(data, seed, width, height, lang);
        Console.WriteLine("host: commands are wait S, tap X Y|NAME, hold X Y|NAME S, click Type.Method [ARG], slide NAME V, fill on|off, key Escape, pause, resume, look, quit");
        string line;
        while (!Host.HasQuit && (line = Console.ReadLine()) != null)
            GameHost.Command(line);
        Host.Quit();
        return 0;
    }
}
