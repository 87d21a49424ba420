using UnityEngine;

namespace AlvoRo
{
    public static class PlayerProfile
    {
        /// <summary>
        /// True only once the player has bought endless energy. Billing is not part of this program,
        /// so nothing here sets it.
        /// </summary>
        public static bool EndlessEnergy
        {
            get { return PlayerPrefs.GetInt("EndlessEnergy", 0) == 1; }
            set { PlayerPrefs.SetInt("EndlessEnergy", value ? 1 : 0); }
        }
    }
}
