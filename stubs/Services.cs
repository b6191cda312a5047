// Stand-ins for the services that the game reports to, Unity Analytics' custom events and
// Facebook's app events: neither service is rebuilt, each event is printed with its parameters.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Debug.Log("[Analytics] " + customEventName + " {" + string.Join(", ", eventData.Select(p => p.Key + ": " + p.Value)) + "}");
        }
    }
}

namespace Facebook.Unity
{
    public static class FB
    {
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("[Facebook] " + logEvent + " {" + string.Join(", ", (parameters ?? new Dictionary<string, object>()).Select(p => p.Key + ": " + p.Value)) + "}");
        }
    }
}
