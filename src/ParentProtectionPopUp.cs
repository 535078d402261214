/*
 * A parent gate that shows a small sum on open and treats a button press as correct only if its
 * value equals the answer. It then closes and runs the base ok or cancel handling.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ParentProtectionPopUp : PopUp 
{
	[SerializeField] Text hintTextField;
	
	GameObject numberBord;
	GameObject colorBoard;
	GameObject charsBoard;

	int checkValue = 0;
	string checkText = string.Empty;

	BoardType boardType;

	public enum BoardType
	{
		NUMBER,
		COLOR,
		CHARS
	}

	public bool isSucceed
	{ 
		get;
		protected set;
	}

	Dictionary<string,string> checkingString = new Dictionary<string, string>();

	void Start()
	{
		checkingString.Add("whats sky color?","blue");
	}

	public override bool Open ()
	{
		var success = base.Open ();
		if(success)
		{
			GenerateCheck(BoardType.NUMBER);
		}
		return success;
	}

	public void GenerateCheck(BoardType boardType)
	{
		isSucceed = false;
		this.boardType = boardType;
		switch(this.boardType)
		{
		case BoardType.NUMBER:
			// The answer is 1 to 8, and firstTerm is bumped when equal, so the second term is
			// never zero: answer 3 with firstTerm 7 shows "7 - 4 =".
			checkValue = Random.Range(1,9);
			int firstTerm = Random.Range(1,10);
			if(firstTerm == checkValue)
			{
				firstTerm++;
			}
			int secondTerm = checkValue - firstTerm;
			checkText = firstTerm + (secondTerm >= 0 ? " + " : " - ")+Mathf.Abs(secondTerm)+" =";
			hintTextField.text = checkText;
			break;
		case BoardType.COLOR:
		case BoardType.CHARS:
			break;
		}
		hintTextField.text = checkText;
	}

	public void OnBackplatePress()
	{
		Close();
		base.CancelBtnPress();
	}

	public override void CancelBtnPress ()
	{
		// Closing first means that if the base falls back to Close, that call returns false and
		// does nothing, because isShowed is already false.
		Close();
		base.CancelBtnPress ();
	}
	public override void OkBtnPress ()
	{
		Close();
		base.OkBtnPress ();
	}
	public void PressNember(int value)
	{
		// A single press must match the answer; any other value cancels the gate.
		checkValue-=value;
		if(checkValue == 0)
		{
			isSucceed = true;
			OkBtnPress();
		}
		else
		{
			isSucceed = false;
			CancelBtnPress();
		}
	}
}
