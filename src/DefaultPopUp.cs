/*
 * A pop-up that keeps the base's callback handling, copies the content string into its optional
 * Text label, and plays a click sound on press.
 */
using UnityEngine;
using UnityEngine.UI;

public class DefaultPopUp : PopUp 
{
	[SerializeField] Text contentText;

	public override bool Open ()
	{
		return base.Open ();
	}

	public override void SetContent (PopUpCallBack pOnOkPress, PopUpCallBack pOnCancelPress, PopUpCallBack pOnClosePress, string contentStr)
	{
		base.SetContent (pOnOkPress, pOnCancelPress, pOnClosePress, contentStr);
		if (contentText != null)
		{
			contentText.text = contentStr;
		}
	}

	public void OnClickPress()
	{
		SoundController.Instance.PlayClick();
	}
}
