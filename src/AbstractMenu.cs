/*
 * Keeps one static registry of menus by MenuListID, filled as each menu's Awake runs, so a menu
 * must have been active once before it can be found. When asked, ShowMenu deactivates every other
 * registered menu and then calls Show on the requested one.
 */
using UnityEngine;
using System.Collections.Generic;

public class AbstractMenu : MonoBehaviour
{
    public enum MenuListID
    {
        MAIN,
        GAME
    }

    [SerializeField]
    protected MenuListID menuListID;

    private static Dictionary<MenuListID, AbstractMenu> menus = new Dictionary<MenuListID, AbstractMenu>();

    void Awake()
    {
        // A later menu with the same ID replaces the earlier entry.
        menus[menuListID] = this;
    }

    public static void ShowMenu(MenuListID menuListID, bool hideOthers = true)
    {
        foreach (AbstractMenu menu in menus.Values)
        {
            if (hideOthers && menu != null && menu.menuListID != menuListID)
                menu.gameObject.SetActive(false);
        }

        AbstractMenu shown = GetMenu(menuListID);
        if (shown != null)
            shown.Show();
    }

    public static AbstractMenu GetMenu(MenuListID menuListID)
    {
        AbstractMenu menu = null;
        menus.TryGetValue(menuListID, out menu);
        return menu;
    }

    public static void HideAll()
    {
        foreach (AbstractMenu menu in menus.Values)
        {
            if (menu != null)
                menu.gameObject.SetActive(false);
        }
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);
    }
}
