/*
 * Main menu screen. On Show it sets the shared back-button sprite, and its buttons start a chosen
 * level, return to the main page or roll the reward order.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : AbstractMenu
{
    [SerializeField]
    protected Image backBtn;

	// Use this for initialization
	void Start () 
	{
	}

	override public void Show() 
	{
		base.Show ();

        backBtn.sprite = PlayerInfo.Instance.arrowBtn;
	}

   public void ToMainMenuWithKids()
    {
        MainMenuLevel level = GameController.Instance.level.GetComponent<MainMenuLevel>();
        // Acts only when the current level carries a MainMenuLevel component; otherwise the call
        // does nothing.
        if(level != null)
        {
            level.mainMenuHelper.GoToMain();
        }
    }

    public void RoolRewardOrder(GameObject textGO)
    {
        textGO.GetComponent<Text>().text = CommercialController.Instance.RoolRewardOrder();
    }

	public void OnSelcetedLevelPress(int level)
	{
        // The chosen level is stored as nextLvl in PlayerInfo before GameController plays it.
        PlayerInfo.Instance.nextLvl = (IntEnc)level;
        GameController.Instance.PlayLvl();
     }


}
