/*
 * Popup offering ways to unlock a puzzle: a rewarded ad, a free rate, share or like action, a
 * level or full-game purchase, and restore. When the parent lock is open, each purchase or free
 * action runs its callback directly. Otherwise it opens the ParrentProtection popup with that
 * callback on OK. In both cases it then closes itself. After Start, ad availability is polled
 * every half second.
 */
using UnityEngine;
using UnityEngine.UI;

public class PuzzleRewardPopUp : PopUp
{
	GraphicRaycaster graphicRaycaster;
	[SerializeField]
	Color adsAwailableColor;
	[SerializeField]
	Color adsUnawailableColor;
	[SerializeField]
	Button freeBtn;
	[SerializeField]
	Button shareBtn;
	[SerializeField]
	Text fullGameText;
	[SerializeField]
	Text levelText;
	[SerializeField]
	Button restoreBtn;
	public int focusedLevelID;

	public PopUpCallBack onPlus1Press;
	public PopUpCallBack onSharePress;
	public PopUpCallBack onPurchaceLevelPress;
	public PopUpCallBack onPurchaceGamePress;
	public PopUpCallBack onRestore;
	public bool isParentUnlock;

	public override bool Open()
	{
		// Prices are appended after a dollar sign to the localized labels.
		fullGameText.text = Singleton<LocalizationController>.Instance.GetStr("BUY_FULL_GAME") + " $" + Singleton<PlayerInfo>.Instance.fullGamePrice;
		levelText.text = Singleton<LocalizationController>.Instance.GetStr("BUY_LEVEL_GAME") + " $" + Singleton<PlayerInfo>.Instance.levelPrice;

		restoreBtn.gameObject.SetActive(false);

		shareBtn.gameObject.SetActive(false);

		// Only the first of rate, share and like whose counter is 1 or less gets the share button,
		// and that counter is set to 1. For example, rate 3 and share 0 shows the share text and
		// sets share to 1. When none qualifies, the button stays hidden.
		if(Singleton<PlayerInfo>.Instance.canRatePuzzle <= 1)
		{
			Singleton<PlayerInfo>.Instance.canRatePuzzle = 1;
			shareBtn.gameObject.SetActive(true);
			shareBtn.GetComponentInChildren<Text>().text = Singleton<LocalizationController>.Instance.GetStr("FREE_RATE");
		}
		else
		if(Singleton<PlayerInfo>.Instance.canSharePuzzle <= 1)
		{
			Singleton<PlayerInfo>.Instance.canSharePuzzle = 1;
			shareBtn.gameObject.SetActive(true);
			shareBtn.GetComponentInChildren<Text>().text = Singleton<LocalizationController>.Instance.GetStr("FREE_SHARE");
		}
		else
		if(Singleton<PlayerInfo>.Instance.canLikePuzzle <= 1)
		{
			Singleton<PlayerInfo>.Instance.canLikePuzzle = 1;
			shareBtn.gameObject.SetActive(true);
			shareBtn.GetComponentInChildren<Text>().text = Singleton<LocalizationController>.Instance.GetStr("FREE_LIKE");
		}

		if(graphicRaycaster == null)
			graphicRaycaster = GetComponent<GraphicRaycaster>();

		return base.Open ();
	}

	void Start()
	{
		IsRewardAwailableCheck();
		InvokeRepeating("IsRewardAwailableCheck", 0.5f, 0.5f);
	}

	public void ClosePuzzle()
	{
		Close();
	}

	void IsRewardAwailableCheck()
	{
		// The button's state, text colour and label all follow this one availability check.
		freeBtn.interactable = Singleton<CommercialController>.Instance.IsRewardVideoAwailable();
	
		if(freeBtn.interactable)
			freeBtn.GetComponentInChildren<Text>().color = adsAwailableColor;
		else
			freeBtn.GetComponentInChildren<Text>().color = adsUnawailableColor;

		freeBtn.GetComponentInChildren<Text>().text = Singleton<LocalizationController>.Instance.GetStr(freeBtn.interactable ? "FREE_AD" : "NO_FREE_AD");
	}

	public void OnPlus1Press ()
	{
		if(onPlus1Press != null)
		{
			if(Singleton<PlayerInfo>.Instance.isParentUnlocked)
			{
				onPlus1Press();
			}
			else
			{
				// ShowPopUp clears the popup's content by default, so the callbacks must be
				// assigned after it returns; cancel receives this popup's close callback.
				PopUp pr = Singleton<PopUpController>.Instance.ShowPopUp("ParrentProtection");
				pr.okBtnCallback = onPlus1Press;
				pr.cancelBtnCallback = closeCallback;
			}

			// closeCallback is cleared before Close in both branches; in the locked branch it has
			// first been handed to the protection popup's cancel.
			closeCallback = null;
			Close();
		}
	}

	public void OnSharePress ()
	{
		if(onSharePress != null)
		{
			if(Singleton<PlayerInfo>.Instance.isParentUnlocked)
			{
				onSharePress();
			}
			else
			{
				PopUp pr = Singleton<PopUpController>.Instance.ShowPopUp("ParrentProtection");
				pr.okBtnCallback = onSharePress;
				pr.cancelBtnCallback = closeCallback;
			}
			
			closeCallback = null;
			Close();
		}
	}

	public void OnPurchaseLevelPress ()
	{
		if(onPurchaceLevelPress != null)
		{
			if(Singleton<PlayerInfo>.Instance.isParentUnlocked)
			{
				onPurchaceLevelPress();
			}
			else
			{
				PopUp pr = Singleton<PopUpController>.Instance.ShowPopUp("ParrentProtection");
				pr.okBtnCallback = onPurchaceLevelPress;
				pr.cancelBtnCallback = closeCallback;
			}
			
			closeCallback = null;
			Close();
		}
	}

	public void OnPurchaseGamepress ()
	{
		if(onPurchaceGamePress != null)
		{
			if(Singleton<PlayerInfo>.Instance.isParentUnlocked)
			{
				onPurchaceGamePress();
			}
			else
			{
				PopUp pr = Singleton<PopUpController>.Instance.ShowPopUp("ParrentProtection");
				pr.okBtnCallback = onPurchaceGamePress;
				pr.cancelBtnCallback = closeCallback;
			}
			
			closeCallback = null;
			Close();
		}
	}

	public void OnRestore()
	{
		// Restore is requested before the popup closes, and onRestore runs last.
		Singleton<InApp>.Instance.Restore();
		ClosePuzzle();
		if (onRestore != null)
		{
			onRestore();
		}
	}
}
