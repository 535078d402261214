/*
 * In-game menu with a hold-to-exit pause button and debug sound controls. When pausing is locked,
 * PauseDown starts a timer and Update fills the BindCircleForImage ring by held time over
 * pauseWaitDuration. Once the hold lasts long enough, OnMenu leaves for the card menu; PauseUp
 * cancels and empties the ring. When pausing is not locked, a press goes straight to OnMenu. The
 * debug handlers write their new state into the Text on the passed GameObject.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GameMenu : AbstractMenu
{
    [SerializeField]
    protected BindCircleForImage bindCircleForImage;
    [SerializeField]
    protected GameObject circleIndicateHolder;
    [SerializeField]
    protected Image backBtn;

	/// <summary>
	/// True only while the pause button is held during a locked pause. Update counts time only
	/// while it is set.
	/// </summary>
	bool isPauseDownPress = false;
	[SerializeField]
	private float pauseWaitDuration = 1.5f;
	[SerializeField]
	private float pauseTime;

	override public void Show() 
	{
		base.Show ();
        circleIndicateHolder.SetActive(false);

        backBtn.sprite = PlayerInfo.Instance.arrowBtn;
	}

	public void OnPause()
	{

	}

    public void Reload()
    {
        // Runs as a coroutine so the waits between reload steps do not block frames.
        StartCoroutine("ReloadAllSounds");
    }

    IEnumerator ReloadAllSounds()
    {
        // Sound debug buttons are made non-interactive during the reload and re-enabled about 1.1
        // seconds later.
        SoundDebugEnabler[] enablers = gameObject.GetComponentsInChildren<SoundDebugEnabler>();
        foreach(SoundDebugEnabler enabler in enablers)
        {
            if(enabler.GetComponent<Button>() != null)
                enabler.GetComponent<Button>().interactable = false;
        }

        // The XML is reloaded before the sound files, with a short pause between the two steps.
        SoundController.Instance.ReloadXML(null);
        yield return new WaitForSeconds(0.1f);
        SoundController.Instance.ReloadAllSoundsFromDisk();
        yield return new WaitForSeconds(1.0f);

        foreach (SoundDebugEnabler enabler in enablers)
        {
            if (enabler.GetComponent<Button>() != null)
                enabler.GetComponent<Button>().interactable = true;
        }
    }

	public void OnPlay()
	{

	}

	public void OnSound()
	{

	}

	public void OnRestart()
	{

	}

	public void OnNextPress()
	{
        GUIController.Instance.SetEventSystemActive( true );
		// The next level is the current scene ID plus one, started through the main menu's level
		// handler.
		int nextlevel = GameController.Instance.level.sceneID + 1;
		MainMenu menu = ( MainMenu )GUIController.Instance.GetMenu( MenuListID.MAIN );
		menu.OnSelcetedLevelPress( nextlevel );
	}

	public void OnMenu()
	{
		// Clears the hold state first so Update stops calling OnMenu on later frames.
		isPauseDownPress = false;
		pauseTime = 0f;
		bindCircleForImage.value = 0f;
		GameController.Instance.ToMainMenuCardsLvl();
        circleIndicateHolder.SetActive(false);

		bindCircleForImage.ClearPause();
	}

	public void PauseDown(UnityEngine.EventSystems.BaseEventData bd)
	{
        SoundController.Instance.PlayClick();
        // A locked pause needs a hold; otherwise the tap leaves immediately.
        if(PlayerInfo.Instance.isPauseLocked)
        {
            pauseTime = 0f;
            isPauseDownPress = true;
            circleIndicateHolder.SetActive(true);

            bindCircleForImage.ClearPause();
        }
        else
        {
            OnMenu();
        }
        
    }

	public void PauseUp(UnityEngine.EventSystems.BaseEventData bd)
	{
		isPauseDownPress = false;
        circleIndicateHolder.SetActive(false);
        
        bindCircleForImage.value = 0f;
        bindCircleForImage.ClearPause();
	}

	void Update()
	{
		if( isPauseDownPress )
		{
			pauseTime += Time.deltaTime;
			// Ring progress: holding 0.75 s of 1.5 s gives 0.5. At 1.5 s it reaches 1 and the menu
			// opens.
			bindCircleForImage.value = pauseTime / pauseWaitDuration;
			if( pauseTime >= pauseWaitDuration )
			{
				OnMenu();
			}
		}
	}

    public void SetDebugSoundSetText(GameObject go)
    {
        go.GetComponent<Text>().text = "Set=" + SoundController.Instance.SoundSet;
    }

    public void SetForceOrdered(GameObject go)
    {
        // Flips the ordering flag, then reloads every Animal's sounds so the change applies at
        // once.
        PlayerInfo.Instance.isForceOrdered = !PlayerInfo.Instance.isForceOrdered;
        go.GetComponent<Text>().text = "order: " + PlayerInfo.Instance.isForceOrdered;

        Animal[] animals = FindObjectsOfType<Animal>();
        foreach(Animal animal in animals)
        {
            animal.ReLoadAllSound();
        }
    }

    /// <summary>
    /// The SFX toggle starts on, so the first press turns sound off.
    /// </summary>
    bool isOn = true;
    public void SetDebugSwitchSounds(GameObject go)
    {
        isOn = !isOn;
        if(isOn)
        {
            SoundController.Instance.TurnOnSound();
        }
        else
        {
            SoundController.Instance.TurnOffSound();
        }
        go.GetComponent<Text>().text = "SFX: " + isOn;
    }

    internal void StartTimer( string animal, string anim )
    {

    }
}
