using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    /// <summary>
    /// The shared panel's button with the weapon in hand and its ammo.
    /// </summary>
    public class ArsenalButton : SingletonMonoBehaviour<ArsenalButton>
    {
        [SerializeField] Image weaponIcon;
        [SerializeField] Text ammoCount;
        [SerializeField] SpriteHolder weaponSpHolder;
        [SerializeField] Button button;

        Weapon weapon;

        public bool touchable
        {
            set { button.interactable = value; }
        }

        /// <summary>
        /// Shows the mercenary's weapon; the arsenal it would open is not part of this program.
        /// </summary>
        public void Init(Weapon weapon, Mercenarie merc, MenuManager menuManager, bool fromArsenal)
        {
            touchable = true;
            UpdateInfo(weapon);
        }

        /// <summary>
        /// Shows the weapon and its ammo; null shows the weapon shown last again, with its ammo now.
        /// </summary>
        public void UpdateInfo(Weapon newWeapon)
        {
            if (newWeapon != null)
                weapon = newWeapon;
            if (weapon == null)
                return;
            weaponIcon.sprite = weaponSpHolder.GetSprite(weapon.Type.ToString().ToLower());
            ammoCount.text = weapon.EndlessAmmo ? "999" : GlobalInventory.Instance.GetAmmo(weapon.AmmoType).ToString();
        }
    }
}
