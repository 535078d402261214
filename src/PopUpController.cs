/*
 * Opens and closes popups, keeping the open ones in order with the last as the front. Popups come
 * either from scene instances registered by name at setup, or from prefabs instantiated on demand;
 * persistent ones are cached by name for reuse. The fade panel fades in when a popup without its
 * own black back opens, and fades out once no open popup needs it. Escape closes the front popup,
 * or calls the game controller's back action when none is open.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopUpController : Singleton<PopUpController>
{
	[SerializeField]
	private PopUp[] PopUpPrefabs;
	[SerializeField]
	private PopUp defaultPopUpPrefab;

	[SerializeField]
	private FadePlane fadePanel;
	[SerializeField]
	PopUp[] scenePopUps;

	public bool IsFaded
	{
		get
		{
			return fadePanel.IsFaded;
		}
	}

	public int Opened
	{
		get { return openPopUps.Count; }
	}

	private LinkedList<PopUp> openPopUps = new LinkedList<PopUp>();
	private Dictionary<string, PopUp> scenePopUpsByName = new Dictionary<string, PopUp>();

	public override void AfterInitInstance()
	{
		foreach (PopUp popUp in scenePopUps)
		{
			popUp.PrepareScenePopUp();
			popUp.gameObject.SetActive(false);
			// Dictionary.Add throws on duplicate names, so scene popups need unique names.
			scenePopUpsByName.Add(popUp.name, popUp);
		}
	}

	void Awake()
	{
		InitInstance();
	}

	public void ShowDefaultPopUp(PopUp.PopUpCallBack pOnOkPress, PopUp.PopUpCallBack pOnCancelPress, PopUp.PopUpCallBack pOnClosePress, string contentStr)
	{
		DefaultPopUp newPopUp = (DefaultPopUp)ShowPopUp(defaultPopUpPrefab.name);
		newPopUp.SetContent(pOnOkPress, pOnCancelPress, pOnClosePress, contentStr);
	}

	public void ShowAppQuitPopUp()
	{
		DefaultPopUp newPopUp = (DefaultPopUp)ShowPopUp(defaultPopUpPrefab.name);
		newPopUp.SetContent(AppQuit, null, null, Singleton<LocalizationController>.Instance.GetStr("POPUP_QUIT_GAME_CONFIRM"));
	}

	public PopUp ShowPopUp(string scenePopUpName, bool clearCallbacks = true)
	{
		PopUp popUp = null;
		// Cached popups are reused. Otherwise the first prefab with this name is instantiated, and
		// null is returned when none matches.
		if (scenePopUpsByName.TryGetValue(scenePopUpName, out popUp))
		{
			ShowPopUp(popUp);

			if (clearCallbacks)
			{
				// Runs after showing, so callbacks the caller sets after this method returns are
				// kept.
				popUp.SetContent(null, null, null, string.Empty);
			}

			return popUp;
		}

		foreach (PopUp popUpPrefab in PopUpPrefabs)
		{
			if (popUpPrefab.name == scenePopUpName)
			{
				popUp = Instantiate(popUpPrefab);
				// The name loses its (Clone) suffix so that later lookups by prefab name find it.
				popUp.name = popUp.name.Replace("(Clone)", string.Empty);
				popUp.transform.SetParent(transform, false);

				if (popUp.IsDontDeleteOnDestroy)
				{
					scenePopUpsByName.Add(popUp.name, popUp);
				}

				ShowPopUp(popUp);

				if (clearCallbacks)
				{
					popUp.SetContent(null, null, null, string.Empty);
				}

				return popUp;
			}
		}

		return null;
	}

	public void ShowPopUp(PopUp popUp)
	{
		if(popUp.IsDontDeleteOnDestroy && !scenePopUpsByName.ContainsKey(popUp.name))
		{
			scenePopUpsByName.Add(popUp.name, popUp);
		}

		if(!popUp.IsUseManualBlackBack && fadePanel != null)
		{
			fadePanel.FadeIn(null);
		}

		if(!popUp.IsShowed)
		{
			popUp.Open();
		}
		if(!openPopUps.Contains(popUp))
		{
			openPopUps.AddLast(popUp);
		}
	}

	public void CloseFrontPopUp()
	{
		if(openPopUps.Count > 0)
		{
			// This method does not remove the entry from openPopUps itself; ClosePopUp(PopUp) does
			// that.
			openPopUps.Last.Value.Close();
		}

		foreach (PopUp popUpEn in openPopUps)
		{
			if(!popUpEn.IsShowed)
			{
				Debug.LogError("CloseFrontPopUp but there is openPopUps with IsShowed==false");
			}
		}
	}

	public void ClosePopUp(PopUp popUp)
	{
		openPopUps.Remove(popUp);
		FadeOut();
	}

	public void ClosePopUp(string popUpName)
	{	
		PopUp popUp = null;
		foreach (PopUp popUpEn in openPopUps)
		{
			if(popUpEn.name == popUpName)
			{
				popUp = popUpEn;
				break;
			}
		}

		if(popUp != null)
		{
			popUp.Close();
		}
	}

	private void FadeOut()
	{
		bool useFadePanel = false;
		foreach (PopUp popUp in openPopUps)
		{
			if (!popUp.IsUseManualBlackBack)
			{
				useFadePanel = true;
				break;
			}
		}

		if (!useFadePanel && fadePanel != null)
		{
			fadePanel.FadeOut();
		}
	}

	public void CloseAll()
	{
		// Iterates a copy so the loop is not broken if Close removes entries from openPopUps.
		List<PopUp> popups = new List<PopUp>(openPopUps);
		foreach (PopUp popUp in popups)
		{
			popUp.Close();
		}

		openPopUps.Clear();
	}

	void AppQuit()
	{
		CloseAll();
		Application.Quit();
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if(openPopUps.Count > 0)
			{
				CloseFrontPopUp();
			}
			else
			{
				Singleton<GameController>.Instance.OnBackBtnPress();
			}
		}
	}
}
