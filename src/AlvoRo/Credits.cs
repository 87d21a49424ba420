/*
 * Keeps the player's credits in PlayerPrefs under "Credits" and can log each spend to analytics.
 */
using System.Collections.Generic;
using AlvoRo.Analytics;
using UnityEngine;

namespace AlvoRo
{
    public class Credits : Singleton<Credits>
    {
        public int Value
        {
            get { return PlayerPrefs.GetInt("Credits", 0); }
            set { PlayerPrefs.SetInt("Credits", value); }
        }

        public void SpendCredits(int amount, string place, bool logEvent)
        {
            // There is no floor here: spending 50 from 30 stores -20.
            Value -= amount;
            if (logEvent)
                AnalyticsWrapper.Instance.LogEvent("Spend_Credits", new Dictionary<string, object>() { { "amount", amount }, { "place", place } });
        }
    }
}
