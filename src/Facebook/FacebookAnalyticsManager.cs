using System.Collections.Generic;
using Facebook.Unity;

namespace Facebook
{
    /// <summary>
    /// Sends the game's events to Facebook as app events.
    /// </summary>
    public static class FacebookAnalyticsManager
    {
        public static void SendJoinToABTestEvent(string cohortId)
        {
            FB.LogAppEvent("JoinABTestPanel", null, new Dictionary<string, object> { { "cohort", cohortId } });
        }
    }
}
