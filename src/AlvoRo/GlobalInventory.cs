using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// The player's weapons and reserve ammo, kept in the save.
    /// </summary>
    public class GlobalInventory : Singleton<GlobalInventory>
    {
        /// <summary>
        /// The weapon the mercenary carries into a raid.
        /// </summary>
        public Weapon GetActualWeaponNew(Mercenarie merc)
        {
            return WeaponsNew.Instance.getWeaponCheckingLevel(
                merc.Type == Mercenarie.MercType.Sniper ? Weapon.WpType.SniperRifle : Weapon.WpType.Rifle);
        }

        public int GetAmmo(IngameItem.AmmoType ammoType)
        {
            return PlayerPrefs.GetInt("Ammo_" + ammoType, 0);
        }
    }
}
