/*
 * The tests play through the program's scenes with host commands and check what shows: scene
 * names, menu state, animator states, transform movement and lines in the host log. React turns
 * each row of Levels into an action and a set of evidence items. It watches the named objects
 * every 0.1 s and matches log lines written after a given log index. Restart keeps the data
 * folder, so saved progress, session counts and the free-animal period are checked across runs.
 * Purchases use the paid store from GameTest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppodealAds.Unity.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The free animal, the levels, the two mini games, saved progress, analytics and the ads schedule, each run from the start as a player would.
public class PlayAndProgressTest : GameTest
{
    static string State(GameObject go)
    {
        // The name of the first clip playing on layer 0, or null when the animator reports none.
        AnimatorClipInfo[] clips = go.GetComponent<Animator>().GetCurrentAnimatorClipInfo(0);
        return clips.Length > 0 ? clips[0].clip.name : null;
    }

    static void Tap(Component c)
    {
        Vector2 p = GameHost.ScreenPoint(c.gameObject);
        // Invariant formatting writes the coordinates with a decimal point, so the command reads
        // the same under any culture.
        Do(FormattableString.Invariant($"tap {p.x} {p.y}"));
    }

    static string Text(string name)
    {
        return GameHost.Find(name).GetComponent<Text>().text;
    }

    static void AssertBackOnCards()
    {
        // 3 s lets the change back to the menu finish before the state is read.
        Wait(3f);
        Assert.Equal(GameController.GameState.MENU, GameController.Instance.gameState);
        Assert.Equal(MainMenuHelper.MENUTYPE.CARDS, Find<MainMenuHelper>().menuShow);
    }

    [Fact]
    public void FreeAnimalOfThePeriod()
    {
        PlayerInfo info = PlayerInfo.Instance;
        int free = info.freeLevel;
        // The free animal is locked by default and has no bought state, yet it is available.
        Assert.True(GameController.Instance.GetAnimalDefaultLockState(free) && info.AwailableSceneState(free) == 0 && info.IsSceneAwailable(free));
        Assert.Contains(Notification.Instance.Scheduled, n => n.body.StartsWith("Free today"));
        Do("click MainMenuHelper.GoToCards", "wait 3");
        // The period start moves 150.5 min back; the expected 21:29 is 24 h minus 2 h 30.5 min,
        // which is 21 h 29.5 min with the seconds dropped.
        info.SetPrevTime(DateTime.Now.AddMinutes(-150.5));
        Wait(0.1f);
        Assert.Equal("21:29", Text("Hours") + ":" + Text("Minutes"));
        // Tapping the timer's parent object starts the free level.
        Tap(Find<FreePuzzleTimer>().transform.parent);
        Wait(3f);
        Assert.Equal(Scenes.AnimalScenes[free], GameController.Instance.level.SceneName);
        Do("click GameMenu.PauseDown");
        AssertBackOnCards();
        // The body announced earlier is kept to compare with the next free animal.
        string announced = Notification.Instance.Scheduled.First(n => n.body.StartsWith("Free today")).body;
        // A whole period has passed: within 3 s a new free animal is chosen, the old one locks,
        // and the menu moves to the main screen.
        info.SetPrevTime(DateTime.Now - GameController.Instance.freePeriod);
        Wait(3f);
        Assert.NotEqual(free, (int)info.freeLevel);
        // The earlier notification already named the new free animal, through its NOTIFY_LVL_
        // string with a 1-based index.
        Assert.Equal(announced, "Free today: " + LocalizationController.Instance.GetStr("NOTIFY_LVL_" + (info.freeLevel + 1)));
        Assert.False(info.IsSceneAwailable(free));
        Assert.Equal(MainMenuHelper.MENUTYPE.MAIN, Find<MainMenuHelper>().menuShow);
        Notification.Instance.Scheduled.Clear();
        // After the list is cleared, pausing and then quitting each schedule notifications again.
        Do("pause");
        Assert.NotEmpty(Notification.Instance.Scheduled);
        Do("resume");
        Notification.Instance.Scheduled.Clear();
        Host.Quit();
        Assert.NotEmpty(Notification.Instance.Scheduled);
    }

    // Per level (in card order, walked with the level menu's next button): an action and what must show in the
    // seconds after it: "plays X" in the log (sounds, particles), "N moves" (over 0.3 units), "N turns" (over 1 degree),
    // "N=S" (its animator in state S), "N speeds" (its animator's speed float up, a scared fish). "taps N" taps again
    // (at most 10 times) until all shows: the animal picks its actions at random. "wait S" touches nothing: the butterfly
    // comes after 20 s, auto-play taps an animal after 8 s.
    static readonly string[][] Levels =
    {
        new[] { "tap Cow: BackSounds plays Cow_Back_; Voice(Clone) plays Cow_", "tap Fly1: plays Fly_FlyTo; Fly1 moves",
            "wait 40: Cow=Idle2; plays Cow_Chew; Butterfly(Clone)=Land; Butterfly(Clone)=Rise",
            "tap Butterfly(Clone): Butterfly(Clone)=Action1; Butterfly(Clone) moves" },
        new[] { "taps Pig: plays Pig_; Dirt plays; Bubble(Clone) moves" },
        new[] { "taps Crocodile: plays Croc_; Bubble(Clone) moves", "tap Duck: plays Duck_", "tap Fish1: Fish1 speeds" },
        new[] { "tap Parrot: plays Parrot_", "tap LeftEgg: plays Egg_", "tap CenterEgg: plays Egg_", "tap RightEgg: plays Egg_" },
        new[] { "tap MouseSmall: plays Mouse_Small_", "hold MouseOld 1: plays Mouse_Old_; MouseSmall moves", "tap MouseBig: plays Mouse_Big_; MouseBig moves",
            "tap MouseDad: plays Mouse_Dad_; plays Mouse_Mom_" },
        new[] { "tap Rabbit: plays Rabbit_", "tap Carrot: plays Carrot_; plays Rabbit_", "wait 9: plays Rabbit_" },
        new[] { "hold Chicken 1: plays Chicken_; Bush1 turns; Chick1 moves", "taps Chick1: plays Chick_; Chick1=Action2", "tap Chick2: Hearts plays; HeartsSound plays Chick_Together" },
        new[] { "tap FatCat: plays FatCat_; FatCat=Action3", "tap Branch: plays Branch_", "taps SmallCat: plays SmallCat_; Branch=Action1", "wait 4: Leaves1 turns" },
        new[] { "tap Frog2: plays Frog_Jump; Frog2 moves", "tap Frog1: Frog1 moves", "tap Hedgehog: Hedgehog moves; Hedgehog=Walk" },
    };

    [Fact]
    public void PlayEveryAnimal()
    {
        // The whole game is bought from a locked card's popup, and the paid store is put in place
        // before the press.
        OpenLockedCard();
        UsePaidStore();
        Do("click PuzzleRewardPopUp.OnPurchaseGamepress", "wait 0.5");
        AnswerParentCheck();
        Do("wait 3", "click MainMenu.OnSelcetedLevelPress 0");
        for (int level = 0; level < Levels.Length; level++)
        {
            // The log index is taken before the scene loads, so sounds logged during the 3 s load
            // count as evidence for the first row.
            int at = log.Count;
            Wait(3f);
            Assert.Equal(Scenes.AnimalScenes[level], GameController.Instance.level.SceneName);
            foreach (string row in Levels[level])
                at = React(row, at);
            // Level 4 is the mice scene, where the two-finger press is also checked.
            if (level == 4)
                TwoFingers();
            Do("click GameMenu.OnNextPress");
        }
    }

    // One finger holds the old mouse, a second presses the dad; lifting the first ends the old mouse's press: she jumps.
    static void TwoFingers()
    {
        Vector2 old = GameHost.ScreenPoint(GameHost.Find("MouseOld")), dad = GameHost.ScreenPoint(GameHost.Find("MouseDad"));
        Wait(3f);
        // Finger 0 begins on the old mouse one frame before finger 1 begins on the dad, so both
        // are down together.
        Host.Touch(old, TouchPhase.Began, 0);
        Host.Frame();
        Host.Touch(old, TouchPhase.Stationary, 0);
        Host.Touch(dad, TouchPhase.Began, 1);
        Host.Frame();
        for (int i = 0; i < 20; i++)
        {
            // Both touches are sent again before every frame with their phase; on the 20th frame
            // finger 0 lifts while the dad is still held.
            Host.Touch(old, i < 19 ? TouchPhase.Stationary : TouchPhase.Ended, 0);
            Host.Touch(dad, TouchPhase.Stationary, 1);
            Host.Frame();
        }
        // Ten more frames with only the dad held give the old mouse time to enter Action1.
        for (int i = 0; i < 10; i++)
        {
            Host.Touch(dad, TouchPhase.Stationary, 1);
            Host.Frame();
        }
        Assert.Equal("Action1", State(GameHost.Find("MouseOld")));
        // The dad's finger is lifted last, so no touch stays down.
        Host.Touch(dad, TouchPhase.Ended, 1);
        Host.Frame();
    }

    // Runs the row's action, watches its objects (3 s after a tap) and checks the evidence.
    int React(string row, int at)
    {
        // Example: "tap Fly1: plays Fly_FlyTo; Fly1 moves" gives the action "tap Fly1", the
        // evidence "plays Fly_FlyTo" and "Fly1 moves", and the watched name Fly1.
        string[] parts = row.Split(": "), evidence = parts[1].Split("; ");
        // The name is what comes before the first space or =, so "Cow=Idle2" and "Cow moves" both
        // watch Cow; an item such as "Dirt plays" contains plays, so it is matched in the log
        // rather than watched.
        string[] names = evidence.Where(e => !e.Contains("plays")).Select(e => e.Split(' ', '=')[0]).Distinct().ToArray();
        // The first pose seen for each name is kept across repeated taps and serves as the
        // reference for moves and turns.
        Dictionary<string, (Vector3, Quaternion)> from = new Dictionary<string, (Vector3, Quaternion)>();
        HashSet<string> seen = new HashSet<string>();
        bool wait = parts[0].StartsWith("wait"), again = parts[0].StartsWith("taps ");
        // A plays item must appear in some log line after at; every other item must have been seen
        // at least once during this call.
        Func<bool> shown = () => evidence.All(e => e.Contains("plays") ? log.Skip(at).Any(l => l.Contains(e)) : seen.Contains(e));
        // One round for tap, hold and wait rows; a taps row gets up to 10 rounds, tapping again
        // only while something is still missing.
        for (int n = 0; n < (again ? 10 : 1) && (n == 0 || !shown()); n++)
        {
            // A wait row sends nothing, a taps row is sent as a plain tap, and a hold row goes
            // through unchanged.
            if (!wait)
                Do(again ? parts[0].Replace("taps", "tap") : parts[0]);
            // Watches for 3 s after an action, or for the seconds after "wait " (40 for the cow's
            // butterfly), in 0.1 s steps; a taps round stops as soon as everything has shown.
            for (float t = 0f; t < (wait ? float.Parse(parts[0].Substring(5)) : 3f) && !(again && shown()); t += 0.1f)
            {
                Wait(0.1f);
                foreach (Transform tr in Object.FindObjectsOfType<Transform>().Where(x => names.Contains(x.name)))
                {
                    if (!from.ContainsKey(tr.name))
                        from[tr.name] = (tr.position, tr.rotation);
                    Animator animator = tr.GetComponent<Animator>();
                    // An object moves once it is more than 0.3 units from its first pose.
                    if (Vector3.Distance(from[tr.name].Item1, tr.position) > 0.3f)
                        seen.Add(tr.name + " moves");
                    // The dot of two unit quaternions is cos(angle/2), taken absolute because q
                    // and -q are the same rotation; 0.99996 marks an angle of about 1.02 degrees.
                    if (Mathf.Abs(Quaternion.Dot(from[tr.name].Item2, tr.rotation)) < 0.99996f)
                        seen.Add(tr.name + " turns");
                    if (animator != null && animator.GetFloat("speed") > 1.1f)
                        seen.Add(tr.name + " speeds");
                    // Every state entered during the watch is recorded, so Cow=Idle2 passes if the
                    // cow was in Idle2 at any point.
                    if (animator != null)
                        seen.Add(tr.name + "=" + State(tr.gameObject));
                }
            }
        }
        // On failure the message lists what was seen and the distinct plays lines since at,
        // showing what was missing.
        Assert.True(shown(), row + ": seen " + string.Join(", ", seen) + " / " + string.Join(" | ", log.Skip(at).Where(l => l.Contains("plays")).Distinct()));
        return log.Count;
    }

    [Fact]
    public void LevelMenu()
    {
        Do("click MainMenuHelper.GoToCards", "wait 3", "click MainMenu.OnSelcetedLevelPress 0", "wait 3");
        // Each debug button writes its new state into the Text it names.
        Do("click GameMenu.SetDebugSoundSetText SoundSetText", "click GameMenu.SetForceOrdered OrderText", "click GameMenu.SetDebugSwitchSounds SFXText");
        Assert.Equal("Set=0", Text("SoundSetText"));
        Assert.Equal("order: True", Text("OrderText"));
        // Forced order turns off the cow's random animation order.
        Assert.False(Field<bool>(Find<Cow>(), "rndAnimOrder"));
        Assert.Equal("SFX: False", Text("SFXText"));
        Field<UnityEngine.Audio.AudioMixer>(SoundController.Instance, "mainMixer").GetFloat("AnimalVol", out float volume);
        // Switching SFX off leaves the animal group at -255.
        Assert.Equal(-255f, volume);
        // Reload loads the level's sounds again, which shows in the log.
        Do("click GameMenu.Reload", "wait 1.5");
        Assert.True(Logged("SOUNDS OR SOUNDSET LOADED"));
        Do("click GameMenu.OnNextPress", "wait 3");
        Assert.Equal("2_Pig", GameController.Instance.level.SceneName);
        // While the pause is unlocked, Escape leaves the level for the cards.
        Do("key Escape");
        AssertBackOnCards();
        // While unlocked, a PauseDown alone also leads back to the cards.
        Do("click MainMenu.OnSelcetedLevelPress 0", "wait 3", "click GameMenu.PauseDown");
        AssertBackOnCards();
        Do("click MainMenuHelper.GoToMain", "wait 2", "click MainMenuHelper.GoToOptions", "wait 0.5");
        AnswerParentCheck();
        // The options now lock the pause, so Escape no longer leaves the cow's level.
        Do("click OptionPopUp.OnLockedBtnPress", "click OptionPopUp.OnOptionClose", "wait 1");
        Do("click MainMenuHelper.GoToCards", "wait 3", "click MainMenu.OnSelcetedLevelPress 0", "wait 3", "key Escape", "wait 3");
        Assert.Equal("1_Cow", GameController.Instance.level.SceneName);
        Do("click GameMenu.PauseDown", "wait 0.5");
        BindCircleForImage circle = Find<BindCircleForImage>();
        // After a 0.5 s hold, the pause circle is part filled, between 0.2 and 0.5.
        Assert.InRange(circle.value, 0.2f, 0.5f);
        Do("click GameMenu.PauseUp", "wait 1.5");
        // Releasing early empties the circle, and the level stays open.
        Assert.Equal(0f, circle.value);
        Assert.Equal("1_Cow", GameController.Instance.level.SceneName);
        // After a 1.6 s hold, the level closes.
        Do("click GameMenu.PauseDown", "wait 1.6");
        AssertBackOnCards();
    }

    [Fact]
    public void PairsGame()
    {
        Do("click MainMenuHelper.GoToPuzzleFindSame", "wait 2");
        // Sorted by name, so cards[i] is the object the host taps as card i.
        Card[] cards = Object.FindObjectsOfType<Card>().OrderBy(c => c.name).ToArray();
        Assert.Equal(8, cards.Length);
        // All eight cards start face up and turn down after 3 s.
        Assert.All(cards, c => Assert.True(c.IsShowUp));
        Wait(3f);
        Assert.All(cards, c => Assert.False(c.IsShowUp));
        GameObject animal = GameHost.Find("PairsCat");
        Do("tap PairsCat", "wait 0.3");
        Assert.Equal("Action3", State(animal));
        // card0 and card2 differ: both show, then turn back down after 1 s.
        Do("tap card0", "wait 0.3", "tap card2", "wait 0.3");
        Assert.True(cards[0].IsShowUp && cards[2].IsShowUp);
        Wait(1f);
        Assert.False(cards[0].IsShowUp || cards[2].IsShowUp);
        // card0 and card1 match: they stay up, and the cat plays Action2.
        Do("tap card0", "wait 0.3", "tap card1", "wait 0.3");
        Assert.Equal("Action2", State(animal));
        Wait(1f);
        Assert.True(cards[0].IsShowUp && cards[1].IsShowUp);
        // Tapping the rest in name order completes the game, so with seed 1 the remaining pairs
        // are 2-3, 4-5 and 6-7.
        for (int i = 2; i < 8; i++)
            Do("tap card" + i, "wait 0.3");
        Assert.True(Logged("Find The Same Completed"));
        Assert.Equal("Action1", State(animal));
        Wait(2f);
        Particle bubble = Find<Particle>();
        Assert.NotNull(bubble);
        Tap(bubble);
        // Compared with == rather than Assert.Null, because a destroyed UnityEngine.Object equals
        // null through its overloaded operator.
        Assert.True(bubble == null);
        Assert.True(Logged("[fx] PairsBubblesBlow plays"));
        Wait(10f);
        // After 10 s every old card is destroyed, and a new set of eight is dealt.
        Assert.All(cards, c => Assert.True(c == null));
        Assert.Equal(8, Object.FindObjectsOfType<Card>().Length);
        Do("tap PairsCat", "wait 0.3");
        Assert.Equal("Action3", State(animal));
    }

    [Fact]
    public void PuzzleGame()
    {
        Do("click MainMenuHelper.GoToBuildPuzzleLevel", "wait 2");
        CardsPuzzle game = Find<CardsPuzzle>();
        // The puzzle menu starts on level 0.
        Assert.Equal(0, Field<CardData>(game, "tapedCard").levelID);
        Do("click CardsPuzzle.PrevPuzzle", "click CardsPuzzle.NextPuzzle", "click CardsPuzzle.NextPuzzle", "wait 1");
        CardData card = Field<CardData>(game, "tapedCard");
        Assert.Equal(1, card.levelID);
        Do("click CardsPuzzle.StartLevel", "wait 3");
        // The pieces are the keys of the card's map from each piece to its place.
        PuzzlePart[] parts = card.puzzleMenuHolder.puzzlePlacePos.Keys.ToArray();
        int n = Field<int>(game, "puzzleDimm");
        Assert.InRange(n, 2, 4);
        // puzzleDimm is the side of the grid, from 2 to 4, so a puzzle has 4 to 16 pieces.
        Assert.Equal(n * n, parts.Length);
        foreach (PuzzlePart part in parts)
        {
            // Each piece starts away from its place and is marked bought once tapped.
            Assert.NotEqual(card.puzzleMenuHolder.puzzlePlacePos[part], part.transform.localPosition);
            Tap(part);
            Wait(0.2f);
            Assert.True(part.wasBuyed);
        }
        Wait(3f);
        // Once every piece has been tapped, the puzzle reports finished within 3 s, and a bubble
        // appears 3 s later.
        Assert.True(Field<bool>(game, "isFinishPuzzle"));
        Wait(3f);
        Particle bubble = Find<Particle>();
        Assert.NotNull(bubble);
        Tap(bubble);
        Assert.True(Logged("[fx] PuzzleBubblesBlow plays"));
    }

    [Fact]
    public void ProgressKept()
    {
        PlayerInfo info = PlayerInfo.Instance;
        Do("click MainMenuHelper.GoToOptions", "wait 0.5");
        AnswerParentCheck();
        // The options are set first (pause locked, arrow 2, auto-play off, animal sound off), then
        // closed so they are saved.
        Do("click OptionPopUp.OnLockedBtnPress", "click OptionPopUp.PickArrowPress 2", "click OptionPopUp.OnAutoPlayBtnPress",
            "click OptionPopUp.OnSoundBtnPress", "click OptionPopUp.OnOptionClose");
        UsePaidStore();
        int bought = OpenLockedCard();
        Do("click PuzzleRewardPopUp.OnPurchaseLevelPress", "wait 0.5");
        AnswerParentCheck();
        Wait(5f);
        // The bought level is now available, so OpenLockedCard picks the next locked one for the
        // ad pieces.
        int pieces = OpenLockedCard();
        Do("click PuzzleRewardPopUp.OnPlus1Press", "wait 4");
        int free = info.freeLevel, sessions = MyAnalytics.comulativesession, taps = MyAnalytics.AnalyticCardTapped.comulativeOrder;
        // The period start moves 3 h back and is read back, so the comparison after the restart
        // uses the value as stored.
        info.SetPrevTime(DateTime.Now.AddHours(-3));
        DateTime prevTime = info.prevTime;
        Restart();
        info = PlayerInfo.Instance;
        Assert.True(info.AwailableSceneState(bought) == 1 && info.IsAnimalLevelOpen(bought));
        Assert.Equal(3, info.UnlockedPuzzlesCount(pieces));
        // The first locked card tapped stays recorded, even though a second one was tapped later.
        Assert.Equal(bought, (int)info.firstLockedTapped);
        // 3 h does not end the free period, so the free animal is unchanged.
        Assert.Equal(free, (int)info.freeLevel);
        Assert.Equal(prevTime, info.prevTime);
        Assert.True(Field<bool>(info, "isPauseLocked"));
        Assert.Equal(2, info.arrowBtnID);
        Assert.False(GUIController.Instance.autoPlay.gameObject.activeSelf);
        Field<UnityEngine.Audio.AudioMixer>(SoundController.Instance, "mainMixer").GetFloat("AnimalVol", out float volume);
        Assert.Equal(-128f, volume);
        // Each run adds one session, while a restart leaves the card-tap counter untouched.
        Assert.Equal(sessions + 1, MyAnalytics.comulativesession);
        Assert.Equal(taps, MyAnalytics.AnalyticCardTapped.comulativeOrder);
    }

    [Fact]
    public void AnalyticsEventsAreSent()
    {
        int id = OpenLockedCard();
        string name = GameController.Instance.GetAnimalName(id);
        // The first tap on a locked card logs both the _First event and the plain one, with order
        // 1.
        Assert.True(Logged("[analytics] AnimalCardTap_First type=LOCK levelName=" + name + " order=1"));
        Assert.True(Logged("[analytics] AnimalCardTap type=LOCK levelName=" + name + " order=1"));
        Do("click PuzzleRewardPopUp.OnPlus1Press", "wait 0.5");
        AnswerParentCheck();
        Wait(4f);
        // Earning by ad logs type ADS, order 1, in menu session 1.
        Assert.True(Logged("[analytics] AnimalUnlocking_First type=ADS levelName=" + name + " order=1 menuSession=1 isCompleted=T"));
        Assert.True(Logged("[analytics] AnimalUnlocking type=ADS levelName=" + name + " order=1 menuSession=1 isCompleted=T"));
        UsePaidStore();
        // The purchase goes through with no new parent check and logs type INAPP as order 2,
        // together with a 0.99 USD transaction.
        Do("key Escape", "wait 2", "click PuzzleRewardPopUp.OnPurchaseLevelPress", "wait 2");
        Assert.True(Logged("[analytics] AnimalUnlocking type=INAPP levelName=" + name + " order=2 menuSession=1 isCompleted=T"));
        Assert.True(Logged("[analytics] Transaction productId=kidsgame.level." + (id + 1) + " amount=0.99 currency=USD"));
        Do("wait 3", "click MainMenuHelper.GoToMain", "wait 2", "click MainMenuHelper.GoToPuzzleFindSame", "wait 2");
        // Opening the pairs game logs MATCH2 in session 1; after the restart, the puzzle game logs
        // session 2.
        Assert.True(Logged("[analytics] MiniGameClick type=MATCH2 session=1"));
        Restart();
        Do("click MainMenuHelper.GoToBuildPuzzleLevel", "wait 2");
        Assert.True(Logged("[analytics] MiniGameClick type=PUZZLE session=2"));
        Do("click MainMenuHelper.GoToMain", "wait 2", "click MainMenuHelper.GoToCards", "wait 3");
        TapCard(id);
        Wait(1f);
        // Tapping the now unlocked card logs type UNLOCK with order 2, counted on from before the
        // restart.
        Assert.True(Logged("[analytics] AnimalCardTap type=UNLOCK levelName=" + name + " order=2"));
    }

    [Fact]
    public void AdsSchedule()
    {
        // At launch both an interstitial and a rewarded video are cached and loaded.
        Assert.True(Logged("CacheRewardVideo : cache interstitial"));
        Assert.True(Appodeal.isLoaded(Appodeal.INTERSTITIAL) && Appodeal.isLoaded(Appodeal.REWARDED_VIDEO));
        Do("click MainMenuHelper.GoToCards", "wait 3", "click MainMenu.RoolRewardOrder RewardOrderText");
        Assert.StartsWith("chartboost; ", Text("RewardOrderText"));
        OpenLockedCard();
        Func<Button> free = () => Field<Button>(OpenPopUp("PuzzleRewardPopUp"), "freeBtn");
        Assert.True(free().interactable);
        // With no fill, each show uses up what is loaded: the rewarded video first, then the
        // interstitial.
        Appodeal.hasFill = false;
        Do("click PuzzleRewardPopUp.OnPlus1Press", "wait 0.5");
        AnswerParentCheck();
        Assert.True(Logged("[ads] rewarded video shown"));
        Do("wait 4", "key Escape", "wait 2");
        // After the rewarded video the interstitial is still loaded, so the free button stays
        // usable.
        Assert.True(free().interactable);
        Do("click PuzzleRewardPopUp.OnPlus1Press", "wait 4", "key Escape", "wait 2");
        Assert.True(Logged("[ads] interstitial shown"));
        // With both used, the button is disabled and reads No video now, and the launch is counted
        // once in intrstSession.
        Assert.False(free().interactable);
        Assert.Equal("No video now", free().GetComponentInChildren<Text>().text);
        Assert.Equal(1, SPlayerPrefs.GetInt("intrstSession", 0));
        CommercialController ads = CommercialController.Instance;
        ads.ShowUpInterstitial();
        Wait(1f);
        float left = Field<float>(ads, "timeInters");
        // timeInters, read 1 s after the show, lies between 1 and 2.5.
        Assert.InRange(left, 1f, 2.5f);
        ads.EndUpAllCommercial();
        Wait(1f);
        // After EndUpAllCommercial it falls by at most 0.06 over the next second, so ending the
        // ads holds the countdown.
        Assert.InRange(Field<float>(ads, "timeInters"), left - 0.06f, left);
    }
}
