/*
 * Picks menus from the Inspector list by type, so with several of one type the earliest always
 * wins; opening also gives the menu a link back to this manager.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// Opens and closes the scene's menus; an open menu is an active one.
    /// </summary>
    public class MenuManager : MonoBehaviour
    {
        [SerializeField] List<CommonMenu> menus;

        public T OpenMenu<T>() where T : CommonMenu
        {
            // First throws if the list holds no menu of type T.
            T menu = menus.OfType<T>().First();
            menu.menuManager = this;
            menu.gameObject.SetActive(true);
            return menu;
        }

        public void CloseMenu<T>() where T : CommonMenu
        {
            menus.OfType<T>().First().gameObject.SetActive(false);
        }

        public T GetOpenedMenu<T>() where T : CommonMenu
        {
            return menus.OfType<T>().FirstOrDefault(m => m.gameObject.activeSelf);
        }
    }
}
