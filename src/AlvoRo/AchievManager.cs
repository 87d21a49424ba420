using UnityEngine;

namespace AlvoRo
{
    public class AchievManager : Singleton<AchievManager>
    {
        /// <summary>
        /// Counts mercenary upgrades towards their achievement.
        /// </summary>
        public void RegisterMercUpgrade()
        {
            PlayerPrefs.SetInt("MercUpgrades", PlayerPrefs.GetInt("MercUpgrades", 0) + 1);
        }
    }
}
