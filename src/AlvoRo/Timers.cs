using System;
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// Death times of the mercenaries (DateTime.MinValue is alive) and the speed-up time left.
    /// </summary>
    public class Timers : Singleton<Timers>
    {
        DateTime cachedTime = DateTime.Now;

        /// <summary>
        /// Null when the mercenary never died.
        /// </summary>
        public DateTime? lastDeathTime(Mercenarie.MercType type)
        {
            string saved = PlayerPrefs.GetString("LastDeathTime_" + type, null);
            return saved == null ? (DateTime?)null : new DateTime(long.Parse(saved));
        }

        public DateTime getLastDeathTime(Mercenarie.MercType type)
        {
            return lastDeathTime(type) ?? DateTime.MinValue;
        }

        public void setLastDeathTime(Mercenarie.MercType type, DateTime time)
        {
            PlayerPrefs.SetString("LastDeathTime_" + type, time.Ticks.ToString());
        }

        /// <summary>
        /// Whole seconds till the mercenary is back; negative once he is.
        /// </summary>
        public int secondsTillRespawn(Mercenarie.MercType type)
        {
            DateTime died = getLastDeathTime(type);
            if (died == DateTime.MinValue)
                return -1;
            int respawnTime = Mercenaries.Instance.getCurrentMercenarieByType(type).RespawnTime;
            return (int)Math.Floor((died.AddSeconds(respawnTime) - DateTime.Now).TotalSeconds);
        }

        public bool isMercAlive(Mercenarie.MercType type)
        {
            return secondsTillRespawn(type) < 0;
        }

        /// <summary>
        /// The date moved back by the span.
        /// </summary>
        public static DateTime DateWithTimeSpan(DateTime date, TimeSpan span)
        {
            return date - span;
        }

        /// <summary>
        /// Seconds of speed-up left at the time cached last; the speed-up's end is kept in the save.
        /// </summary>
        public int speedTimeLeft
        {
            get
            {
                DateTime end = new DateTime(long.Parse(PlayerPrefs.GetString("SpeedUpEnd", "0")));
                return (int)Math.Max(0, (end - cachedTime).TotalSeconds);
            }
        }

        public void cacheUpTimeNow()
        {
            cachedTime = DateTime.Now;
        }
    }
}
