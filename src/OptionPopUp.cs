/*
 * A settings pop-up whose toggle buttons keep their state in the sprite they show. Start sets each
 * sprite from stored preferences or PlayerInfo, and each press compares against onSprite, flips
 * the sprite and applies the new value. Pause lock, tap freeze and arrow choice go to PlayerInfo,
 * which Serrialize is called on when the pop-up is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionPopUp : PopUp 
{
	[SerializeField] Image musicBtn;
	[SerializeField] Image soundBtn;
	[SerializeField] Image autoPlayBtn;

	[SerializeField] Image lockedPause;

	[SerializeField] Slider tapFreeze;

	[SerializeField] Sprite onSprite;
	[SerializeField] Sprite offSprite;
	
	void Start () 
	{
		// A stored GUI volume of 0, also the default, counts as sound on, and any other value as
		// off.
		if(PlayerPrefs.GetFloat("GUIVol",0)==0)
		{
			soundBtn.sprite = onSprite;
		}
		else
		{
			soundBtn.sprite = offSprite;
		}

		// Music counts as on only at the default level of -8, the value OnMusicBtnPress sets for
		// on; it uses -128 for off.
		if(PlayerPrefs.GetFloat("EnvVol",-8)==-8)
		{
			musicBtn.sprite = onSprite;
		}
		else
		{
			musicBtn.sprite = offSprite;
		}

		if(PlayerPrefs.GetInt("AUTOPLAY",1)==1)
		{
			autoPlayBtn.sprite = onSprite; 
		}
		else
		{
			autoPlayBtn.sprite = offSprite;
		}

		if(PlayerInfo.Instance.isPauseLocked)
		{
			lockedPause.sprite = onSprite;
		}
		else
		{
			lockedPause.sprite = offSprite;
		}

		tapFreeze.value = PlayerInfo.Instance.TapFreezeDuration;
	}

	[SerializeField] RectTransform arrowPickBack;
	public void PickArrowPress(int arrowID)
	{
		Vector2 fPos = arrowPickBack.anchoredPosition;
		PlayerInfo.Instance.arrowBtnID = arrowID;
		// Moves the highlight behind the chosen arrow button to x -188, 0 or 188; any other id is
		// stored but leaves it in place.
		switch(arrowID)
		{
		case 0:
			arrowPickBack.anchoredPosition = new Vector2(-188,fPos.y);
			break;
		case 1:
			arrowPickBack.anchoredPosition = new Vector2(0,fPos.y);
			break;
		case 2:
			arrowPickBack.anchoredPosition = new Vector2(188,fPos.y);
			break;
		}
	}

	public void OnLockedBtnPress()
	{
		PlayerInfo.Instance.isPauseLocked = !PlayerInfo.Instance.isPauseLocked;
		if(PlayerInfo.Instance.isPauseLocked)
		{
			lockedPause.sprite = onSprite;
		}
		else
		{
			lockedPause.sprite = offSprite;
		}
	}

	public void OnTapFreezeSlider()
	{
		PlayerInfo.Instance.TapFreezeDuration = tapFreeze.value;
	}

	void OnDisable()
	{
		PlayerInfo.Instance.Serrialize();
	}
	
	public void OnMusicBtnPress ()
	{
		if(musicBtn.sprite == onSprite)
		{
			musicBtn.sprite = offSprite;
			SoundController.Instance.SetEnvPower(-128);
		}
		else
		{
			musicBtn.sprite = onSprite;
			SoundController.Instance.SetEnvPower(-8);
		}
	}
	
	public void OnSoundBtnPress ()
	{
		if(soundBtn.sprite == onSprite)
		{
			soundBtn.sprite = offSprite;
			// Sound off sets both the animal and GUI channels to -128, and on restores both to 0.
			SoundController.Instance.SetAnimalPower(-128);
			SoundController.Instance.SetGUIPower(-128);
		}
		else
		{
			soundBtn.sprite = onSprite;
			SoundController.Instance.SetAnimalPower(0);
			SoundController.Instance.SetGUIPower(0);
		}
	}

	public void OnAutoPlayBtnPress ()
	{
		if(autoPlayBtn.sprite == onSprite)
		{
			autoPlayBtn.sprite = offSprite;
			GUIController.Instance.autoPlay.gameObject.SetActive(false);
			// Writes the key Start reads, which counts as on when unset.
			PlayerPrefs.SetInt("AUTOPLAY",0);
		}
		else
		{
			autoPlayBtn.sprite = onSprite;
			GUIController.Instance.autoPlay.gameObject.SetActive(true);
			PlayerPrefs.SetInt("AUTOPLAY",1);
		}
	}

	public void OnOptionClose()
	{
		Close();
	}
}
