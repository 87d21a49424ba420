/*
 * Keeps four lifetime counters in PlayerPrefs, each read and written through its own key and
 * reading 0 until first set; nothing is cached, so every get reads the store.
 */
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// The player's totals over all raids.
    /// </summary>
    public class StatManager : Singleton<StatManager>
    {
        /// <summary>
        /// An increment such as TotalKills += 3 reads the stored count and writes the sum back.
        /// </summary>
        public int TotalKills
        {
            get { return PlayerPrefs.GetInt("TotalKills", 0); }
            set { PlayerPrefs.SetInt("TotalKills", value); }
        }

        public int TotalQuests
        {
            get { return PlayerPrefs.GetInt("TotalQuests", 0); }
            set { PlayerPrefs.SetInt("TotalQuests", value); }
        }

        public int TotalRoomsExplored
        {
            get { return PlayerPrefs.GetInt("TotalRoomsExplored", 0); }
            set { PlayerPrefs.SetInt("TotalRoomsExplored", value); }
        }

        public int TotalCasesOpened
        {
            get { return PlayerPrefs.GetInt("TotalCasesOpened", 0); }
            set { PlayerPrefs.SetInt("TotalCasesOpened", value); }
        }
    }
}
