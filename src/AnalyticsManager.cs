using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public enum AnalyticsEvent
{
    Collection_1,
    Collection_2,
    WelcomeBackAB_ShowX2Panel,
    WelcomeBackAB_ShowX3Panel,
    WelcomeBackAB_X2VideoWatched,
    WelcomeBackAB_X3VideoWatched
}

/// <summary>
/// Sends the game's events to Unity Analytics as custom events.
/// </summary>
public class AnalyticsManager : SingletonBehaviour<AnalyticsManager>
{
    public void SendEvent(AnalyticsEvent analyticsEvent)
    {
        Analytics.CustomEvent(analyticsEvent.ToString(), new Dictionary<string, object>());
    }

    /// <summary>
    /// Reports the cohort that a new player has just joined.
    /// </summary>
    public void SendJoinToABTestPanel(string cohortId)
    {
        Analytics.CustomEvent("JoinToABTestPanel", new Dictionary<string, object> { { "cohort", cohortId } });
    }
}
