/*
 * Switches the main-menu scene between its main page, card menu, find-same game and puzzle level
 * by activating one panel and deactivating the others. Transitions use GameController's fade plane
 * with FadeInOut and pass the Show method as the callback, so the swap happens while the screen is
 * covered. menuShow records the page shown last. Options and quitting from the main page go
 * through a parent-protection popup whose OK button runs the next step.
 */
using UnityEngine;

public class MainMenuHelper : MonoBehaviour
{
	[SerializeField]
	private GameObject mainMenuObject;
	[SerializeField]
	private GameObject cardMenuObject;
	[SerializeField]
	private GameObject findSameMenuObject;
	[SerializeField]
	private GameObject puzzleLevel;

    /// <summary>
    /// Find-same and puzzle both report PUZZLE here, so this value alone does not tell them apart.
    /// </summary>
    public MENUTYPE menuShow { get; protected set; }

    public enum MENUTYPE
    {
        MAIN,
        CARDS,
        PUZZLE
    }

	void Awake()
	{
		// The scene always opens on the main page with every AbstractMenu hidden.
		ShowMain();
	}

	public void GoToCards()
	{
		Singleton<GameController>.Instance.fadePlane.FadeInOut( ShowCard );
	}

	/// <summary>
	/// Swaps to cards at once, snaps the plane opaque, then fades it out to reveal the cards.
	/// </summary>
	public void GoToCardsInstrantly()
	{
		ShowCard();
		Singleton<GameController>.Instance.fadePlane.FadeInInstantly();
		Singleton<GameController>.Instance.fadePlane.FadeOut();
	}

	public void GoToOptions()
	{
		// Options open only after the protection popup's OK button is pressed.
		PopUp popup = Singleton<PopUpController>.Instance.ShowPopUp( "ParrentProtection", true );
		popup.okBtnCallback = new PopUp.PopUpCallBack( ShowOptionMenu );
	}

    void ShowOptionMenu()
    {
        Singleton<PopUpController>.Instance.ShowPopUp( "OptionPopUp", true );
    }

	public void GoToPuzzleFindSame()
	{
		Singleton<GameController>.Instance.fadePlane.FadeInOut( ShowFindSame );
	}
	 
    public void GoToBuildPuzzleLevel()
    {
         Singleton<GameController>.Instance.fadePlane.FadeInOut(ShowPuzzleLevel);
    }
 

	void ShowCard()
	{
        menuShow = MENUTYPE.CARDS;
		PlayerInfo.Instance.GACardsMenuOpened();
		// The card, find-same and puzzle pages show the MAIN AbstractMenu; ShowMain hides all
		// menus instead.
		AbstractMenu.ShowMenu( AbstractMenu.MenuListID.MAIN, true );
		findSameMenuObject.gameObject.SetActive( false );
		mainMenuObject.gameObject.SetActive( false );
		cardMenuObject.gameObject.SetActive( true );
        puzzleLevel.gameObject.SetActive(false);
	}

	void ShowMain()
	{
        menuShow = MENUTYPE.MAIN;
        AbstractMenu.HideAll();
        findSameMenuObject.gameObject.SetActive(false);
		mainMenuObject.gameObject.SetActive( true );
		cardMenuObject.gameObject.SetActive( false );
        puzzleLevel.gameObject.SetActive(false);
	}

	void ShowFindSame()
	{
        menuShow = MENUTYPE.PUZZLE;
        PlayerInfo.Instance.GMiniGameClick(new MyAnalytics.MiniGameClick(MyAnalytics.MiniGameClick.Type.MATCH2));
		AbstractMenu.ShowMenu( AbstractMenu.MenuListID.MAIN, true );
		mainMenuObject.gameObject.SetActive( false );
		cardMenuObject.gameObject.SetActive( false );
		findSameMenuObject.gameObject.SetActive( true );
        puzzleLevel.gameObject.SetActive(false);
    }

    void ShowPuzzleLevel()
    {
        menuShow = MENUTYPE.PUZZLE;
        PlayerInfo.Instance.GMiniGameClick(new MyAnalytics.MiniGameClick(MyAnalytics.MiniGameClick.Type.PUZZLE));
        AbstractMenu.ShowMenu(AbstractMenu.MenuListID.MAIN, true);
        mainMenuObject.gameObject.SetActive(false);
        cardMenuObject.gameObject.SetActive(false);
        findSameMenuObject.gameObject.SetActive(false);
        puzzleLevel.gameObject.SetActive(true);
    }

	public void GoToMain()
	{
        TapController.Instance.SetTapEnable(true);

        // On the main page, back asks for parent protection and then offers to quit; from any
        // other panel it fades back to main.
        if (mainMenuObject.gameObject.activeInHierarchy)
        {
            PopUp popup = Singleton<PopUpController>.Instance.ShowPopUp("ParrentProtection", true);
            popup.okBtnCallback = new PopUp.PopUpCallBack(Singleton<PopUpController>.Instance.ShowAppQuitPopUp);
        }
        else
            Singleton<GameController>.Instance.fadePlane.FadeInOut(ShowMain);
	}

	public void OnClickSoundPlay()
	{
		Singleton<SoundController>.Instance.PlayClick();
	}

	public void ConnectToGooglePlay()
	{
	}

}
