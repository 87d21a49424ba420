/*
 * Holds one template per weapon kind and hands out fresh Weapon objects built from it, either at
 * level 1 or at the level saved in PlayerPrefs under WeaponLevel_ plus the kind.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// The weapons catalog. Each level a weapon is upgraded to adds 5 rounds to its clip.
    /// </summary>
    public class WeaponsNew : Singleton<WeaponsNew>
    {
        /// <summary>
        /// Templates leave Type unset, since atLevel fills it from the key.
        /// </summary>
        static readonly Dictionary<Weapon.WpType, Weapon> catalog = new Dictionary<Weapon.WpType, Weapon>()
        {
            { Weapon.WpType.Rifle, new Weapon() { AmmoType = IngameItem.AmmoType.Rifle, AmmoCapacity = 30 } },
            { Weapon.WpType.SniperRifle, new Weapon() { AmmoType = IngameItem.AmmoType.Sniper, AmmoCapacity = 5 } },
            { Weapon.WpType.Axe, new Weapon() { EndlessAmmo = true } },
            { Weapon.WpType.Machete, new Weapon() { EndlessAmmo = true } },
            { Weapon.WpType.CyborgChaingun, new Weapon() { AmmoType = IngameItem.AmmoType.Chaingun, AmmoCapacity = 100 } }
        };

        public Weapon Get(Weapon.WpType type)
        {
            return atLevel(type, 1);
        }

        /// <summary>
        /// The weapon at the level the player has upgraded it to.
        /// </summary>
        public Weapon getWeaponCheckingLevel(Weapon.WpType type)
        {
            return atLevel(type, PlayerPrefs.GetInt("WeaponLevel_" + type, 1));
        }

        Weapon atLevel(Weapon.WpType type, int level)
        {
            Weapon weapon = catalog[type];
            // A new object each call, so callers can change it without touching the template.
            // Example: Rifle at level 3 gets 30 + 2 × 5 = 40 rounds; endless weapons always get 0.
            return new Weapon()
            {
                Type = type,
                AmmoType = weapon.AmmoType,
                EndlessAmmo = weapon.EndlessAmmo,
                AmmoCapacity = weapon.EndlessAmmo ? 0 : weapon.AmmoCapacity + (level - 1) * 5
            };
        }
    }
}
