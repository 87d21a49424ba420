/*
 * Both Init methods end in show, which sets the icon and starts CommonMenu's sequence on the
 * window; OnTerminalClosed listeners decide what use or close does.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    /// <summary>
    /// A terminal in a room, offering ammo or healing. Its use button raises OnTerminalClosed(true), its
    /// close button OnTerminalClosed(false).
    /// </summary>
    public class TerminalMenu : CommonMenu
    {
        [SerializeField] Image icon;
        [SerializeField] SpriteHolder itemSpHolder;
        [SerializeField] Button useButton;
        [SerializeField] Button closeButton;

        public event Action<bool> OnTerminalClosed = a => { };

        void Awake()
        {
            // The empty default handler lets these raise the event with no listeners.
            useButton.onClick.AddListener(() => OnTerminalClosed(true));
            closeButton.onClick.AddListener(() => OnTerminalClosed(false));
        }

        public void InitAmmo(IngameItem.ItType ammoType)
        {
            show(ammoType);
        }

        public void InitHeal()
        {
            show(IngameItem.ItType.Medkit);
        }

        void show(IngameItem.ItType itType)
        {
            // Medkit gives item_medkit; an unknown name sets a null sprite.
            icon.sprite = itemSpHolder.GetSprite("item_" + itType.ToString().ToLower());
            StartSequenceOn(GetWindow);
        }
    }
}
