/*
 * Each test begins in a fresh run on its own data folder, through the GameTest constructor. It
 * reads the game's behaviour back from the host log, from SPlayerPrefs and from the
 * PlayerPrefs.txt file. Setting Appodeal.hasFill to false makes a show fall back to whatever is
 * already loaded, and Restart carries the saved data into the next launch. The save tests split
 * that file into tab-separated fields: the key is in the second field and the value in the third.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AppodealAds.Unity.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The rules the levels, the ads and the saved progress rest on: the ads caching policy and provider order, the lock on levels, the encrypted save.
public class AdsLocksAndSaveRulesTest : GameTest
{
    /// <summary>
    /// The two log lines the caching step writes: one for caching an interstitial next to the
    /// rewarded video, one for caching the rewarded video alone.
    /// </summary>
    const string Interstitial = "CacheRewardVideo : cache interstitial", RewardedOnly = "CacheRewardVideo : cache rewarded only";

    string LastCache()
    {
        // The newest caching line decides; Last throws when no such line has been logged yet.
        return log.Last(l => l.StartsWith("CacheRewardVideo"));
    }

    void ShowAd()
    {
        CommercialController.Instance.ShowRewardVideo(watched => { });
        // 3.5 s is the wait these tests give a shown ad to finish before they read what followed
        // it.
        Wait(3.5f);
    }

    // With no fill the loaded rewarded video goes first and the interstitial next; first it caches again if needed.
    void ShowInterstitial()
    {
        // Counted beforehand, so the final assertion checks that this call showed exactly one
        // interstitial.
        int shown = Count("[ads] interstitial shown");
        if (!Appodeal.isLoaded(Appodeal.INTERSTITIAL))
            ShowAd();
        Appodeal.hasFill = false;
        // A loaded rewarded video would be taken first, so it is used up before the ad that has to
        // fall to the interstitial.
        if (Appodeal.isLoaded(Appodeal.REWARDED_VIDEO))
            ShowAd();
        ShowAd();
        Appodeal.hasFill = true;
        Assert.Equal(shown + 1, Count("[ads] interstitial shown"));
    }

    [Fact]
    public void InterstitialsAreCachedByStoredSessionsAndInterstitialsShown()
    {
        // The loop variable tracks the count stored in intrstSession; each launch raises that
        // count by one, as checked below.
        for (int sessions = 0; sessions <= 5; sessions++)
        {
            // At launch an interstitial is cached until five sessions are stored; from 5 on, only
            // the rewarded video is cached.
            Assert.Equal(sessions < 5 ? Interstitial : RewardedOnly, LastCache());
            // Sessions 0 and 1 allow two interstitials this launch, 2 to 4 one (the others take the paths of 1 and 2).
            int allowed = sessions == 1 ? 2 : sessions == 2 ? 1 : 0;
            for (int shown = 1; shown <= allowed; shown++)
            {
                ShowInterstitial();
                // Example: with allowed 2, the first interstitial leaves an interstitial cached,
                // and the second switches caching to rewarded only.
                Assert.Equal(shown < allowed ? Interstitial : RewardedOnly, LastCache());
            }
            ShowAd();
            // After this launch's ad, the stored count is one more than the loop's count, and
            // Restart carries it into the next launch.
            Assert.Equal(sessions + 1, SPlayerPrefs.GetInt("intrstSession", 0));
            Restart();
        }
    }

    [Fact]
    public void RotatedProviderOrderStillFindsAppodeal()
    {
        // RewardOrderText names the Text that the click writes the new order into; it is checked
        // below.
        Do("click MainMenuHelper.GoToCards", "wait 3", "click MainMenu.RoolRewardOrder RewardOrderText");
        string[] order = { "chartboost", "admob", "unityads", "supesonic", "adcolony", "appodeal" };
        Assert.Equal(order, CommercialController.Instance.rewardOrder);
        // Each provider name is followed by a semicolon, a space and a newline, in the same order
        // as the list.
        Assert.Equal(string.Concat(order.Select(o => o + "; \n")), GameHost.Find("RewardOrderText").GetComponent<Text>().text);
        bool? watched = null;
        // With appodeal moved to the end, a video is still shown, and its callback reports it
        // watched once it ends.
        Assert.True(CommercialController.Instance.ShowRewardVideo(ok => watched = ok));
        Wait(3.5f);
        Assert.True(watched);
    }

    [Fact]
    public void LockedLevelIsRefusedWhileTheFreeAndOpenOnesPlay()
    {
        PlayerInfo info = PlayerInfo.Instance;
        // The lowest level from 0 to 8 that is not available; First throws if every level is open.
        int locked = Enumerable.Range(0, 9).First(i => !info.IsSceneAwailable(i));
        Do("click MainMenuHelper.GoToCards", "wait 3", "click MainMenu.OnSelcetedLevelPress " + locked, "wait 3");
        Assert.True(Logged("PlayLvl: " + GameController.Instance.GetAnimalName(locked) + " is locked"));
        // The refused press keeps the menu scene and never loads the animal's scene.
        Assert.Equal(Scenes.Menu, GameController.Instance.level.SceneName);
        Assert.DoesNotContain(Scenes.AnimalScenes[locked], Host.LoadedScenes());
        Assert.False(info.IsSceneAwailable(locked));
        Do("click MainMenu.OnSelcetedLevelPress " + (int)info.freeLevel, "wait 3");
        Assert.Equal(Scenes.AnimalScenes[info.freeLevel], GameController.Instance.level.SceneName);
        Do("click GameMenu.PauseDown", "wait 3", "click MainMenu.OnSelcetedLevelPress 1", "wait 3", "click GameMenu.OnNextPress", "wait 3");
        // Next from level 1 reaches the crocodile only when level 2 is open; otherwise the pig's
        // scene stays.
        Assert.Equal(info.IsSceneAwailable(2) ? "3_Crocodile" : "2_Pig", GameController.Instance.level.SceneName);
    }

    [Fact]
    public void SavedValuesSurviveARestartUnderHashedKeysAndEncryptedValues()
    {
        int id = OpenLockedCard();
        DateTime prevTime = PlayerInfo.Instance.prevTime;
        Restart();
        Assert.Equal(id, (int)PlayerInfo.Instance.firstLockedTapped);
        string[][] lines = File.ReadAllLines(Path.Combine(data, "PlayerPrefs.txt")).Select(l => l.Split('\t')).ToArray();
        foreach (string key in new[] { "firstLockedTapped", "freeLevel", "FreeGameTime", "Puzz_i" + id + "j4", GameController.Instance.GetAnimalName(id) })
        {
            Assert.True(SPlayerPrefs.HasKey(key));
            // Each key is readable through SPlayerPrefs, yet none is written in the file under its
            // own name.
            Assert.DoesNotContain(lines, l => l[1] == key);
        }
        // Entries whose keys are 32 lowercase hex characters are the hashed ones; their values are
        // collected.
        string[] secure = lines.Where(l => Regex.IsMatch(l[1], "^[0-9a-f]{32}$")).Select(l => l[2]).ToArray();
        Assert.True(secure.Length > 90);
        // Each value decodes from base64 to a whole number of 8-byte blocks.
        Assert.All(secure, v => Assert.Equal(0, Convert.FromBase64String(v).Length % 8));
        // The saved time's file-time number must not appear among those values as plain text.
        Assert.DoesNotContain(prevTime.ToFileTime().ToString(), secure);
    }

    [Fact]
    public void TamperedValuesReadBackAsTheirDefaults()
    {
        UsePaidStore();
        int id = OpenLockedCard();
        Do("click PuzzleRewardPopUp.OnPurchaseLevelPress", "wait 0.5");
        AnswerParentCheck();
        Wait(3f);
        Assert.True(PlayerInfo.Instance.IsAnimalLevelOpen(id));
        Host.Quit();
        string file = Path.Combine(data, "PlayerPrefs.txt");
        // Every line whose first field is s and whose key is hashed gets the same replacement
        // value, keeping its type and key.
        File.WriteAllLines(file, File.ReadAllLines(file).Select(l => Regex.Replace(l, "^(s\t[0-9a-f]{32}\t).*", "${1}AAAAAAAAAAA=")));
        // This is Start, not Restart, because the run was already quit before the file was edited.
        Start();
        Assert.Equal(-1, (int)PlayerInfo.Instance.firstLockedTapped);
        // Both counters sum to 0, so the bought level and its pieces read back as unset, like the
        // first tapped card.
        Assert.Equal(0, PlayerInfo.Instance.AwailableSceneState(id) + PlayerInfo.Instance.UnlockedPuzzlesCount(id));
    }
}
