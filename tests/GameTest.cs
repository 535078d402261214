using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AppodealAds.Unity.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game as the program does: the example's scene builders and host commands, on a fresh data folder.
public abstract class GameTest : IDisposable
{
    protected readonly string data = Path.Combine(Path.GetTempPath(), "animals-tests", Guid.NewGuid().ToString("N"));
    protected readonly List<string> log = new List<string>();

    protected GameTest()
    {
        Start();
    }

    // A new run of the program on the same data folder, up to the main menu.
    protected void Start(int seed = 1, SystemLanguage lang = SystemLanguage.English)
    {
        typeof(MainMenuLevel).GetField("isFirstStart", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        Appodeal.hasFill = true;
        Host.Output = log.Add;
        GameHost.Boot(data, seed, 1280, 720, lang);
        Wait(4f);
    }

    protected void Restart()
    {
        Host.Quit();
        Start();
    }

    protected static void Wait(float seconds)
    {
        GameHost.Wait(seconds);
    }

    protected static void Do(params string[] commands)
    {
        foreach (string command in commands)
            GameHost.Command(command);
    }

    protected bool Logged(string text)
    {
        return log.Any(line => line.Contains(text));
    }

    protected int Count(string text)
    {
        return log.Count(line => line.Contains(text));
    }

    protected static T Find<T>() where T : Object
    {
        return Object.FindObjectOfType<T>();
    }

    protected static T Field<T>(object target, string name)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
                return (T)f.GetValue(target);
        }
        throw new ArgumentException(name);
    }

    protected static PopUp OpenPopUp(string name)
    {
        return Object.FindObjectsOfType<PopUp>().FirstOrDefault(p => p.IsShowed && p.name == name);
    }

    // Answers the open parent check: the sum its hint shows ("3 + 4 =").
    protected static void AnswerParentCheck(bool right = true)
    {
        string[] hint = Field<Text>(OpenPopUp("ParrentProtection"), "hintTextField").text.Split(' ');
        int answer = int.Parse(hint[0]) + (hint[1] == "+" ? 1 : -1) * int.Parse(hint[2]);
        Do("click ParentProtectionPopUp.PressNember " + (right ? answer : answer + 1));
        Wait(0.5f);
    }

    // Taps the card of that animal in the cards menu, at its screen point.
    protected static void TapCard(int levelID)
    {
        Vector2 p = GameHost.ScreenPoint(Object.FindObjectsOfType<CardData>().First(c => c.levelID == levelID).gameObject);
        Do(FormattableString.Invariant($"tap {p.x} {p.y}"));
    }

    // Goes to the cards and taps the first locked animal (not the free one): its reward popup opens.
    protected static int OpenLockedCard()
    {
        Do("click MainMenuHelper.GoToCards", "wait 3");
        int id = Object.FindObjectsOfType<CardData>().Select(c => c.levelID).Where(i => !PlayerInfo.Instance.IsSceneAwailable(i)).Min();
        TapCard(id);
        Wait(2.5f);
        return id;
    }

    // Only tests may make the store answer paid: the billing stand-in itself always answers unpaid.
    protected class PaidInApp : InApp
    {
        protected override bool Charge(string productId)
        {
            return true;
        }
    }

    protected static void UsePaidStore()
    {
        InApp unpaid = InApp.Instance;
        unpaid.gameObject.AddComponent<PaidInApp>();
        Object.Destroy(unpaid);
    }

    public void Dispose()
    {
        string[] exceptions = log.Where(line => line.StartsWith("[exception]")).ToArray();
        Host.Output = Console.WriteLine;
        if (Directory.Exists(data))
            Directory.Delete(data, true);
        Assert.True(exceptions.Length == 0, string.Join("\n", exceptions));
    }
}
