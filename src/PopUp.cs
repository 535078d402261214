/*
 * A base pop-up that opens and closes with optional "Open"/"Close" animations and registers with
 * PopUpController each time. isShowed flips at once, so repeated calls return false, while the end
 * handlers run after the clip length. Each event first uses a code delegate, then an inspector
 * trigger with persistent listeners; ok and cancel otherwise just close. When closing ends, the
 * object is destroyed unless PrepareScenePopUp marked it to be kept, in which case it is only
 * deactivated.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;


public class PopUp : MonoBehaviour 
{
	public delegate void PopUpBoolCallBack ();
	public delegate void PopUpCallBack ();

	public PopUpCallBack openCallback = null;
	public PopUpCallBack closeCallback = null;

	public PopUpCallBack okBtnCallback = null;
	public PopUpCallBack cancelBtnCallback = null;

	[SerializeField]
	protected EventTrigger.TriggerEvent openCallbackTriger;
	[SerializeField]
	protected EventTrigger.TriggerEvent closeCallbackTriger;
	[SerializeField]
	protected EventTrigger.TriggerEvent okBtnCallbackTriger;
	[SerializeField]
	protected EventTrigger.TriggerEvent cancelBtnCallbackTriger;
	
	public bool IsUseManualBlackBack 
	{
		get
		{
			return useManualBlackBack;
		}
	}
	public bool IsShowed
	{
		get
		{
			return isShowed;
		}
	}
	public bool IsDontDeleteOnDestroy
	{
		get
		{
			return isDontDeleteOnDestroy;
		}
	}
	[SerializeField]
	bool useManualBlackBack = false;
	[SerializeField]
	bool isShowed = false;
	[SerializeField]
	bool isDontDeleteOnDestroy = false;
	[SerializeField]
	protected Animation myAnimation = null;
	
	void Awake()
	{
		if(myAnimation == null)
		{
			myAnimation = GetComponent<Animation>();
		}
	}

	public void PrepareScenePopUp()
	{
		isDontDeleteOnDestroy = true;
	}

	public virtual bool Open()
	{
		// Returns true only when the pop-up was hidden; an Open call on a showing pop-up does
		// nothing.
		bool isOpen = !isShowed;
		if(isOpen)
		{
			gameObject.SetActive(true);
			if(myAnimation!=null)
			{
				isShowed = true;
				PopUpController.Instance.ShowPopUp(this);
				myAnimation.Play("Open");
				// OnOpenEnd fires once the clip has played; without an Animation it runs at once.
				Invoke("OnOpenEnd", myAnimation["Open"].length);
				return isOpen;
			}
			else
			{
				isShowed = true;
				PopUpController.Instance.ShowPopUp(this);
				OnOpenEnd();
			}
		}
		return isOpen;
	}

	public virtual bool Close()
	{
		bool isClose = isShowed;
		if(isShowed)
		{
			if(myAnimation != null)
			{
				isShowed = false;
				PopUpController.Instance.ClosePopUp(this);
				myAnimation.Play("Close");
				Invoke("OnCloseEnd", myAnimation["Close"].length);
				return isClose;
			}
			else
			{
				isShowed = false;
				PopUpController.Instance.ClosePopUp(this);
				OnCloseEnd();
			}
		}
		return isClose;
	}

	/// <summary>
	/// The content argument is not used here; DefaultPopUp displays it.
	/// </summary>
	public virtual void SetContent(PopUpCallBack pOnOkPress, PopUpCallBack pOnCancelPress, PopUpCallBack pOnClosePress, string content = "")
	{
		okBtnCallback = pOnOkPress;
		cancelBtnCallback = pOnCancelPress;
		closeCallback = pOnClosePress;
	}

	public virtual void OkBtnPress()
	{
		if(okBtnCallback != null)
		{
			okBtnCallback();
		}
		else if(okBtnCallbackTriger.GetPersistentEventCount()>0)
		{
			okBtnCallbackTriger.Invoke(GUIController.Instance.BuildBaseEventData());
		}
		else
		{
			Close();
			
		}

	}
	public virtual void CancelBtnPress()
	{
		if(cancelBtnCallback != null)
		{
			cancelBtnCallback();
		}
		else if(cancelBtnCallbackTriger.GetPersistentEventCount()>0)
		{
			cancelBtnCallbackTriger.Invoke(GUIController.Instance.BuildBaseEventData());
		}
		else
		{
			Close();
		}
	}
	

	void OnOpenEnd()
	{
		if(openCallback != null)
		{
			openCallback();
		}
		else if(openCallbackTriger.GetPersistentEventCount()>0)
		{
			openCallbackTriger.Invoke(GUIController.Instance.BuildBaseEventData());
		}
	}
	
	void OnCloseEnd()
	{
		if(closeCallback != null)
		{
			closeCallback();
		}
		else if(closeCallbackTriger.GetPersistentEventCount()>0)
		{
			closeCallbackTriger.Invoke(GUIController.Instance.BuildBaseEventData());
		}
		
		// Kept pop-ups are only deactivated, so they can be opened again.
		if(!isDontDeleteOnDestroy)
		{
			Destroy(gameObject);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
	
	public void PlayClick ()
	{
		SoundController.Instance.PlayClick();
	}
	
	public void u_Close ()
	{
		Close();
	}
}
