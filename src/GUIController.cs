/*
 * Singleton holding the scene's EventSystem and giving other code a single access point to menus,
 * the click sound and the quit pop-up.
 */
using UnityEngine;
using UnityEngine.EventSystems;


/// <summary>
/// Active = true
/// Скрывает, вначале, всё гуи и показывает актуальное
/// имеет доступ ко всем элементам гуи
/// </summary>
public class GUIController : Singleton<GUIController>
{
    public EventSystem eventSystem;
    public IdlePlay autoPlay;

    /// <summary>
    /// Activates every direct child that has an AbstractMenu; Start then hides them all.
    /// </summary>
    public override void AfterInitInstance()
    {
        foreach (Transform childTransform in transform) {
            AbstractMenu menu =
            childTransform.gameObject.GetComponent<AbstractMenu>();
            if (menu != null)
                menu.gameObject.SetActive(true);

        }
        
    }

    #region MonoBehaviour

    private void Awake()
    {
        InitInstance();
    }

    private void Start()
    {
        AbstractMenu.HideAll();
    }

    #endregion

    public void SetEventSystemActive(bool isActive)
    {
        // With no EventSystem assigned, this does nothing.
        if (eventSystem == null)
            return;
        eventSystem.enabled = isActive;
    }

    public BaseEventData BuildBaseEventData()
    {
        return new BaseEventData(eventSystem);
    }

    public void ShowMenu(AbstractMenu.MenuListID menuListID, bool hideOthers = true)
    {
        AbstractMenu.ShowMenu(menuListID, hideOthers);
    }

    public AbstractMenu GetMenu(AbstractMenu.MenuListID menuListID)
    {
        return AbstractMenu.GetMenu(menuListID);
    }

    public void OnClickSoundPlay()
    {
        Singleton<SoundController>.Instance.PlayClick();
    }

    public void AppQuit()
    {
        Singleton<PopUpController>.Instance.ShowAppQuitPopUp();
    }
}
