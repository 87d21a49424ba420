/*
 * Keeps the current raid id in PlayerPrefs; before any is set it reads as 1.
 */
using UnityEngine;

namespace AlvoRo
{
    public class PlayerProgressManager : Singleton<PlayerProgressManager>
    {
        public int CurrentRaidId
        {
            get { return PlayerPrefs.GetInt("CurrentRaidId", 1); }
            set { PlayerPrefs.SetInt("CurrentRaidId", value); }
        }
    }
}
