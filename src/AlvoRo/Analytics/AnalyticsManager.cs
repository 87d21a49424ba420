/*
 * Logs the start of a raid level through the analytics wrapper, which writes the event and its
 * parameters to the log.
 */
using System.Collections.Generic;

namespace AlvoRo.Analytics
{
    public class AnalyticsManager : SingletonMonoBehaviour<AnalyticsManager>
    {
        public void LevelStartEvent(RaidData raidData)
        {
            // The raid id comes from the player's saved progress, not from raidData.
            AnalyticsWrapper.Instance.LogEvent("Level_Start", new Dictionary<string, object>()
            {
                { "raid_id", PlayerProgressManager.Instance.CurrentRaidId },
                { "mercenarie_type", raidData.CurrentMerc.Type },
                { "location", raidData.CurrentLocation.Id }
            });
        }
    }
}
