/*
 * The tests drive the game with host commands: "click" names a component's method, sometimes with
 * an argument, and "tap", "key" and "wait" act as a player would. State is read from the game's
 * singletons, its open popups and private fields reached through Field. Popups are found by name
 * through OpenPopUp, so a null there means that popup is not showing. Sound settings are checked
 * on the mixer's exposed groups, and Quit followed by Start begins a second run on the same saved
 * data.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// Start, menus, the parent check, options, the cards and the ways to earn or buy pieces, each played from the start as the program joins it.
public class MenusAndRewardsTest : GameTest
{
    /// <summary>
    /// Reads a group's exposed float from SoundController's private mainMixer; these tests expect 0
    /// when a group is on, -128 when switched off in the options, and -255 while an ad plays.
    /// </summary>
    static float Mixer(string group)
    {
        Field<AudioMixer>(SoundController.Instance, "mainMixer").GetFloat(group, out float value);
        return value;
    }

    [Fact]
    public void StartOpensTheMainMenu()
    {
        Assert.True(Logged("start fist loading"));
        // Exactly two scenes, in load order: the init scene, then the menu.
        Assert.Equal(new[] { "0_Init", "0_Menu" }, Host.LoadedScenes());
        Assert.Equal(GameController.GameState.MENU, GameController.Instance.gameState);
        Assert.Equal(MainMenuHelper.MENUTYPE.MAIN, Find<MainMenuHelper>().menuShow);
        Assert.True(Find<MainMenuPlay>().transform.childCount > 0);
        Assert.True(PlayerInfo.Instance.IsSceneAwailable(0));
        Assert.True(Logged("[ads] rewarded video loaded"));
        Assert.Null(Find<DebugEnabler>());
        Host.Quit();
        // Quit followed by Start rather than Restart, because only Start takes the language; the
        // Russian run must swap the logo's sprite.
        Start(lang: SystemLanguage.Russian);
        LocalizeImage logo = Find<LocalizeImage>();
        Assert.Same(Field<Sprite>(logo, "russianLogo"), logo.GetComponent<SpriteRenderer>().sprite);
    }

    [Fact]
    public void MovesBetweenMenusAndQuitsBehindTheParentCheck()
    {
        Do("click MainMenuHelper.GoToCards", "wait 2");
        Assert.Equal(MainMenuHelper.MENUTYPE.CARDS, Find<MainMenuHelper>().menuShow);
        Assert.NotNull(Find<CardsTabletController>());
        Do("click MainMenuHelper.GoToPuzzleFindSame", "wait 2");
        Assert.NotNull(Find<FindTheSame>());
        Do("click MainMenuHelper.GoToBuildPuzzleLevel", "wait 2");
        Assert.NotNull(Find<CardsPuzzle>());
        Assert.Null(Find<FindTheSame>());
        // Escape from a mini game goes back to the main menu; pressed on the main menu, it asks
        // for the parent check.
        Do("key Escape", "wait 2");
        Assert.Equal(MainMenuHelper.MENUTYPE.MAIN, Find<MainMenuHelper>().menuShow);
        Do("key Escape", "wait 1");
        AnswerParentCheck();
        // Passing the check only opens the confirm dialog; the program quits on that dialog's OK.
        Assert.False(Host.HasQuit);
        Do("click DefaultPopUp.OkBtnPress");
        Assert.True(Host.HasQuit);
    }

    [Fact]
    public void RightSumPassesTheParentCheck()
    {
        Do("click MainMenuHelper.GoToOptions", "wait 1");
        // Options stay closed until the parent check is answered.
        Assert.NotNull(OpenPopUp("ParrentProtection"));
        Assert.Null(OpenPopUp("OptionPopUp"));
        AnswerParentCheck();
        Assert.Null(OpenPopUp("ParrentProtection"));
        Assert.NotNull(OpenPopUp("OptionPopUp"));
    }

    [Fact]
    public void OptionsApplyAndAreSavedOnClose()
    {
        Do("click MainMenuHelper.GoToOptions", "wait 1");
        AnswerParentCheck();
        OptionPopUp options = (OptionPopUp)OpenPopUp("OptionPopUp");
        // The UI slider here invokes no event when its value is set, so the test presses
        // OnTapFreezeSlider next to apply the value.
        Field<Slider>(options, "tapFreeze").value = 3f;
        Do("click OptionPopUp.OnMusicBtnPress", "click OptionPopUp.OnSoundBtnPress", "click OptionPopUp.OnAutoPlayBtnPress",
            "click OptionPopUp.OnLockedBtnPress", "click OptionPopUp.OnTapFreezeSlider", "click OptionPopUp.PickArrowPress 2");
        // Music off and sound off together put all three groups at -128.
        Assert.Equal(-128f, Mixer("EnvVol"));
        Assert.Equal(-128f, Mixer("AnimalVol"));
        Assert.Equal(-128f, Mixer("GUIVol"));
        Assert.False(GUIController.Instance.autoPlay.gameObject.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("AUTOPLAY", 1));
        Assert.Equal(3f, PlayerInfo.Instance.TapFreezeDuration);
        Assert.Same(Field<Sprite[]>(PlayerInfo.Instance, "backArrows")[2], PlayerInfo.Instance.arrowBtn);
        // The pause lock is saved only when the options close (0 before, 1 after), and the arrow
        // choice is saved at the same point.
        Assert.Equal(0, PlayerPrefs.GetInt("isPauseLocked", 0));
        Do("click OptionPopUp.OnOptionClose", "wait 1");
        Assert.Equal(1, PlayerPrefs.GetInt("isPauseLocked", 0));
        Assert.Equal(2, PlayerPrefs.GetInt("arrowBtnID", 0));
    }

    [Fact]
    public void CardsLayOutAndOpenLevelsOrPuzzles()
    {
        Do("click MainMenuHelper.GoToCards", "wait 3");
        CardData[] cards = Object.FindObjectsOfType<CardData>();
        Assert.Equal(Enumerable.Range(0, 9), cards.Select(c => c.levelID).OrderBy(i => i));
        // Cards are grouped into rows by their height in steps of 18 units, top row first: two
        // rows of four, then a single card below.
        Assert.Equal(new[] { 4, 4, 1 }, cards.GroupBy(c => Mathf.RoundToInt(c.transform.position.y / 18f)).OrderByDescending(g => g.Key).Select(g => g.Count()));
        Assert.All(cards, c => Assert.Equal(PlayerInfo.Instance.IsSceneAwailable(c.levelID), c.IsUnlocked));
        CardData free = cards.Single(c => c.name == "FreeCard(Clone)");
        Assert.Equal((int)PlayerInfo.Instance.freeLevel, free.levelID);
        Assert.Equal("23", Field<Text>(free.freeBtn, "textUI").text);
        int locked = cards.First(c => !c.IsUnlocked).levelID;
        TapCard(locked);
        // The popup must still be closed after 1 s and open by 2.5 s, because it opens after a
        // delay.
        Wait(1f);
        Assert.Null(OpenPopUp("PuzzleRewardPopUp"));
        Wait(1.5f);
        Assert.NotNull(OpenPopUp("PuzzleRewardPopUp"));
        // The tapped locked card is kept both in PlayerInfo and under the plain PlayerPrefs key
        // firstFree.
        Assert.Equal(locked, (int)PlayerInfo.Instance.firstLockedTapped);
        Assert.Equal(locked, PlayerPrefs.GetInt("firstFree", -1));
        Do("click PuzzleRewardPopUp.ClosePuzzle", "wait 3");
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("ru-RU"); // a phone that writes 0,1: the level's sound table still reads
        // TapCard and the wait both run under the Russian culture, so the level loads with comma
        // decimals; finally restores the culture even if either throws.
        try { TapCard(0); Wait(3f); } finally { CultureInfo.CurrentCulture = culture; }
        Assert.True(SoundController.Instance.HaveSounds("Cow"));
        Assert.Equal("1_Cow", GameController.Instance.level.SceneName);
        Assert.Equal(GameController.GameState.GAME_PLAY, GameController.Instance.gameState);
    }

    [Fact]
    public void AnAdEarnsThreePiecesThenOne()
    {
        int id = OpenLockedCard();
        Do("click PuzzleRewardPopUp.OnPlus1Press", "wait 0.5");
        // The press fades the screen behind the parent check before any ad is shown.
        Assert.True(PopUpController.Instance.IsFaded);
        AnswerParentCheck();
        Assert.True(Logged("[ads] rewarded video shown"));
        // GUI sound is held at -255 while the video plays and returns to 0 once it ends.
        Assert.Equal(-255f, Mixer("GUIVol"));
        Wait(3.5f);
        Assert.Equal(0f, Mixer("GUIVol"));
        Assert.NotNull(OpenPopUp("CollectPopUp"));
        // The first ad for a level gives three pieces.
        Assert.Equal(3, PlayerInfo.Instance.UnlockedPuzzlesCount(id));
        Assert.True(Logged("[analytics] AnimalUnlocking"));
        OpenPopUp("CollectPopUp").OkBtnPress();
        Wait(2.5f);
        // The second press shows an ad with no parent check and adds one piece: 3 becomes 4.
        Do("click PuzzleRewardPopUp.OnPlus1Press", "wait 3.5");
        Assert.Equal(4, PlayerInfo.Instance.UnlockedPuzzlesCount(id));
        // A video can still be shown afterwards, and the GUI volume comes back to 0 after it.
        Assert.True(CommercialController.Instance.ShowRewardVideo());
        Wait(3.5f);
        Assert.Equal(0f, Mixer("GUIVol"));
        // The four pieces are still there in the next run.
        Restart();
        Assert.Equal(4, PlayerInfo.Instance.UnlockedPuzzlesCount(id));
    }

    [Fact]
    public void RateThenShareEarnPiecesWhenAwayLongEnough()
    {
        int id = OpenLockedCard();
        Do("click PuzzleRewardPopUp.OnSharePress");
        AnswerParentCheck();
        // The first share press opens the store page so the player can rate the game.
        Assert.True(Logged("[android] startActivity action=android.intent.action.VIEW data=market://"));
        // Away for 2.5 s is long enough: on return, the collect popup gives three pieces.
        Do("pause", "wait 2.5", "resume", "wait 1");
        Assert.NotNull(OpenPopUp("CollectPopUp"));
        Assert.Equal(3, PlayerInfo.Instance.UnlockedPuzzlesCount(id));
        OpenPopUp("CollectPopUp").OkBtnPress();
        Wait(2.5f);
        Do("click PuzzleRewardPopUp.OnSharePress", "wait 0.5");
        // The second press writes a screenshot under the data path and sends it.
        string shot = Path.Combine(Application.persistentDataPath, "screen.png");
        Assert.True(File.Exists(shot));
        Assert.True(Logged("[android] startActivity action=android.intent.action.SEND"));
        // Back after only 0.5 s, the share is refused with an error and the count stays at 3.
        Do("pause", "wait 0.5", "resume", "wait 1");
        Assert.NotNull(OpenPopUp("ErrorPopUp"));
        Assert.Equal(3, PlayerInfo.Instance.UnlockedPuzzlesCount(id));
        OpenPopUp("ErrorPopUp").OkBtnPress();
        Restart();
        Do("click MainMenuHelper.GoToCards", "wait 1");
        Assert.Equal(3, PlayerInfo.Instance.UnlockedPuzzlesCount(id));
        TapCard(id);
        Do("wait 2.5", "click PuzzleRewardPopUp.OnSharePress");
        AnswerParentCheck();
        // This press is ended by quitting instead of resuming; the next run credits the piece,
        // making 4 in all.
        Restart();
        File.Delete(shot);
        Do("click MainMenuHelper.GoToCards", "wait 1");
        Assert.Equal(4, PlayerInfo.Instance.UnlockedPuzzlesCount(id));
    }

    [Fact]
    public void UnpaidLevelGoesBackAndRestoreReturnsToMain()
    {
        int id = OpenLockedCard();
        Do("click PuzzleRewardPopUp.OnPurchaseLevelPress");
        AnswerParentCheck();
        Assert.NotNull(OpenPopUp("Transaction"));
        Wait(1.5f);
        // The product id is the level index plus one: level 3 is sold as kidsgame.level.4.
        Assert.True(Logged("[billing] purchase kidsgame.level." + (id + 1) + ": not paid"));
        Assert.Null(OpenPopUp("Transaction"));
        // The default store answers unpaid, so the level stays locked.
        Assert.False(PlayerInfo.Instance.IsSceneAwailable(id));
        Wait(2f);
        TapCard(id);
        Wait(2.5f);
        // Restore logs a billing restore and takes the menu back to the main screen.
        Do("click PuzzleRewardPopUp.OnRestore", "wait 2");
        Assert.True(Logged("[billing] restore"));
        Assert.Equal(MainMenuHelper.MENUTYPE.MAIN, Find<MainMenuHelper>().menuShow);
    }
}
