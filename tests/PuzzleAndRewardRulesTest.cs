/*
 * Checks game rules by acting through the GameTest helpers, such as clicks, waits, the parent
 * check and card taps, and then reading the PlayerInfo and CommercialController singletons. Each
 * test waits before asserting, so that popups, ad callbacks and purchases have settled.
 */
using System.Collections.Generic;
using System.Linq;
using AppodealAds.Unity.Api;
using Xunit;

// The rules the cards and their rewards rest on: the puzzle spiral and scene locks, the parent check, the ad results, purchases.
public class PuzzleAndRewardRulesTest : GameTest
{
    static PlayerInfo Player => PlayerInfo.Instance;

    /// <summary>
    /// Returns the lowest index in 0–8 whose scene is not available; First throws if all nine are
    /// open.
    /// </summary>
    int LockedAnimal()
    {
        return Enumerable.Range(0, 9).First(i => !Player.IsSceneAwailable(i));
    }

    [Fact]
    public void BuyPuzzleOpensTheCentreThenTheSpiralAndUnlocksWhenAllAreOpen()
    {
        int id = LockedAnimal();
        int free = Player.freeLevel;
        // The free level counts as available while its state is still 0, so availability is not
        // read from the state alone.
        Assert.Equal(0, Player.AwailableSceneState(free));
        Assert.True(Player.IsSceneAwailable(free));
        List<int> order = new List<int>();
        for (int n = 0; n < 9; n++)
        {
            Assert.True(Player.BuyPuzzle(id));
            // Single requires exactly one newly unlocked piece per purchase, which records the
            // order pieces open in.
            order.Add(Enumerable.Range(0, 9).Single(p => Player.IsPuzzleUnlocked(id, p) && !order.Contains(p)));
            Assert.Equal(n == 8, Player.IsSceneAwailable(id));
        }
        // The centre piece 4 opens first, then the pieces around it: 7, 8, 5, 2, 1, 0, 3, 6.
        Assert.Equal(new[] { 4, 7, 8, 5, 2, 1, 0, 3, 6 }, order);
        // Once all nine pieces are open, a further purchase is refused.
        Assert.False(Player.BuyPuzzle(id));
        Assert.Equal(9, Player.UnlockedPuzzlesCount(id));
    }

    [Fact]
    public void WrongSumCancelsInsteadOfTheGuardedAction()
    {
        Do("click MainMenuHelper.GoToOptions", "wait 1");
        // A wrong sum closes the check without opening the options popup.
        AnswerParentCheck(false);
        Assert.Null(OpenPopUp("ParrentProtection"));
        Assert.Null(OpenPopUp("OptionPopUp"));
        int id = OpenLockedCard();
        Do("click PuzzleRewardPopUp.OnPlus1Press");
        AnswerParentCheck(false);
        // The wait gives a rewarded video time to log, so its absence is meaningful.
        Wait(3f);
        Assert.False(Logged("[ads] rewarded video shown"));
        Assert.False(Find<CardsTabletController>().IsPuzzleEnter);
        Assert.Equal(0, Player.UnlockedPuzzlesCount(id));
    }

    [Fact]
    public void EachAdShowGivesOneResultAndNoAdShowsTheErrorThenTheOffer()
    {
        Appodeal.hasFill = false;
        List<bool> results = new List<bool>();
        // With no fill, each call still reports exactly one true result after the wait.
        Assert.True(CommercialController.Instance.ShowRewardVideo(results.Add));
        Wait(3.5f);
        Assert.Equal(new[] { true }, results);
        Assert.True(CommercialController.Instance.ShowRewardVideo(results.Add));
        Wait(3.5f);
        Assert.Equal(new[] { true, true }, results);
        Assert.False(CommercialController.Instance.IsRewardVideoAwailable());
        int id = OpenLockedCard();
        Do("click PuzzleRewardPopUp.OnPlus1Press");
        AnswerParentCheck();
        Assert.NotNull(OpenPopUp("ErrorPopUp"));
        OpenPopUp("ErrorPopUp").OkBtnPress();
        Wait(1f);
        // After the error is dismissed, the reward offer shows again.
        Assert.NotNull(OpenPopUp("PuzzleRewardPopUp"));
        Assert.Equal(0, Player.UnlockedPuzzlesCount(id));
    }

    [Fact]
    public void PaidPurchasesUnlockTheLevelOrTheGame()
    {
        UsePaidStore();
        int id = OpenLockedCard();
        Do("click PuzzleRewardPopUp.OnPurchaseLevelPress");
        AnswerParentCheck();
        Wait(6f);
        // Product ids count from 1, so animal 2 buys kidsgame.level.3.
        Assert.True(Logged("[billing] purchase kidsgame.level." + (id + 1) + ": paid"));
        Assert.Equal(new[] { id }, Enumerable.Range(0, 9).Where(i => Player.AwailableSceneState(i) == 1 && GameController.Instance.GetAnimalDefaultLockState(i)));
        Assert.Equal(9, Player.UnlockedPuzzlesCount(id));
        int other = LockedAnimal();
        TapCard(other);
        Wait(2.5f);
        Do("click PuzzleRewardPopUp.OnPurchaseGamepress", "wait 2");
        Assert.All(Enumerable.Range(0, 9), i => Assert.Equal(1, Player.AwailableSceneState(i)));
        // Buying the whole game leaves no free level.
        Assert.Equal(-1, (int)Player.freeLevel);
    }
}
