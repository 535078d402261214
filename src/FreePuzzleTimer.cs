/*
 * Shows a countdown until the free puzzle changes, computed as GameController's freePeriod minus
 * the time since PlayerInfo.prevTime. It displays zero-padded hours and minutes with a separator
 * that shows for 0.7 s and blanks for 0.3 s. Each frame it also polls whether the parent level is
 * bought. When the period runs out, it restarts the period, picks a new random free puzzle and, if
 * input is enabled, returns to the main menu and disables itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class FreePuzzleTimer : MonoBehaviour
{
	[SerializeField] Text textUI;
	[SerializeField] Text dotsUI;
	[SerializeField] Text textUI2;
	
	TimeSpan time;
	Animation anim;
	
	public int parentCardLevelID = -1;

	string dd = ":";

	bool isShow = true;

	bool isPurchased = false;

	void Start () 
	{
		anim = GetComponent<Animation>();
		time = GameController.Instance.freePeriod;
		SetTime();
		Invoke("DoubleDotsSet",0.7f);
	}
	void DoubleDotsSet()
	{
		if(dd == ":")
		{
			dd = " ";
			Invoke("DoubleDotsSet",0.3f);
		}
		else
		{
			dd = ":";
			Invoke("DoubleDotsSet",0.7f);
		}
	}

	void SetTime()
	{
		TimeSpan fullLeft = (time-(DateTime.Now-PlayerInfo.Instance.prevTime));
		dotsUI.text = dd;
		// With 1 h 5 min left, the two fields show "01" and "05".
		textUI.text = (fullLeft.Hours < 10? "0" : string.Empty) + fullLeft.Hours;
		textUI2.text = (fullLeft.Minutes < 10? "0" : string.Empty) + Mathf.Clamp(fullLeft.Minutes,0,61);
	}
	void IsPurchasedCheck()
	{
		if(PlayerInfo.Instance.AwailableSceneState(parentCardLevelID)==1)
		{
			isPurchased = true;
			SetButtonVisible(false);
			CancelInvoke("IsPurchasedCheck");
		}
	}

	public void DisableCheck()
	{
		enabled = false;
	}
	public void EnableCheck()
	{
		enabled = true;
	}

	/// <summary>
	/// Animations play only when the state changes; showing first checks the purchase, and a bought
	/// level gets no ShowUp animation.
	/// </summary>
	public void SetButtonVisible(bool isShow)
	{
		if(isShow)
		{
			if(!this.isShow)
			{
				IsPurchasedCheck();
				this.isShow = true;
				if(!isPurchased)
				{
					anim.Play("ShowUp");
				}
			}
		}
		else
		{
			if(this.isShow)
			{
				this.isShow = false;
				anim.Play("HideUp");
			}
		}
	}

	void Update () 
	{
		IsPurchasedCheck();
		DateTime prevTime = PlayerInfo.Instance.prevTime;

		TimeSpan timeDelta = DateTime.Now-prevTime;
		if(timeDelta>time)
		{
			long newSpanTick = time.Ticks > 0 ? timeDelta.Ticks%time.Ticks : timeDelta.Ticks;
			
			TimeSpan newSpan = new TimeSpan(newSpanTick);
			
			prevTime = DateTime.Now-(newSpan-time);
			// The new period starts from now, not from the end of the old period.
			PlayerInfo.Instance.SetPrevTime(DateTime.Now);
			GameController.Instance.SetRandomFreePuzzle();
			
			timeDelta = DateTime.Now-prevTime;
			if(GUIController.Instance.eventSystem.enabled)
			{
				MainMenu menu = (MainMenu)AbstractMenu.GetMenu(AbstractMenu.MenuListID.MAIN);
				menu.ToMainMenuWithKids();
				// Disabling stops Update, so the expiry is handled only once per menu return.
				DisableCheck();
			}
		}
		SetTime();
	}
}
