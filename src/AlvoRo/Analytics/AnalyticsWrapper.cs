using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlvoRo.Analytics
{
    /// <summary>
    /// No analytics backend is part of this program: events go to the log.
    /// </summary>
    public class AnalyticsWrapper : Singleton<AnalyticsWrapper>
    {
        public void LogEvent(string eventName, Dictionary<string, object> parameters = null)
        {
            string details = parameters == null ? "" : " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
            Debug.Log("Analytics " + eventName + details);
        }
    }
}
