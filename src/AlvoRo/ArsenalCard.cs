using UnityEngine;

namespace AlvoRo
{
    public class ArsenalCard : MonoBehaviour
    {
        /// <summary>
        /// Seconds a card takes to turn over.
        /// </summary>
        public const float rotationTime = 0.25f;

        /// <summary>
        /// The scale of an open card.
        /// </summary>
        public const float extendedSize = 1.1f;

        /// <summary>
        /// The sprite name of the weapon's ammo icon, "ammo_rifle" or "ammo_rifle_big".
        /// </summary>
        public static string ammoIconPathForWeapon(Weapon weapon, bool big)
        {
            string ammo = weapon.EndlessAmmo ? "endless" : weapon.AmmoType.ToString().ToLower();
            return "ammo_" + ammo + (big ? "_big" : "");
        }
    }
}
