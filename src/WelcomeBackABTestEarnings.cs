/*
 * Sends analytics events for the welcome-back panel's coin-multiplier test when abTestEnable is
 * set. GetCoinsMultiplier returns a constant 3, so OnShowPanel stores 3 and both methods send the
 * X2 events; the branch for 4 selects the X3 events.
 */
using UnityEngine;

public class WelcomeBackABTestEarnings : MonoBehaviour
{
    int currentMultiplier;

    [SerializeField]
    private bool abTestEnable = true;

    private bool canGetCoins = true;

    public int GetCoinsMultiplier()
    {
        return 3;
    }

    void AllowCanGetCoins()
    {
        canGetCoins = true;
    }

    public void OnShowPanel()
    {
        if(!abTestEnable)
        {
            return;
        }
        currentMultiplier = GetCoinsMultiplier();
        if(currentMultiplier == 3)
        {
            SingletonBehaviour<AnalyticsManager>.Instance.SendEvent(AnalyticsEvent.WelcomeBackAB_ShowX2Panel);
        }
        else if(currentMultiplier == 4)
        {
            SingletonBehaviour<AnalyticsManager>.Instance.SendEvent(AnalyticsEvent.WelcomeBackAB_ShowX3Panel);
        }
    }

    public void OnVideoWatched()
    {
        if(!abTestEnable)
        {
            return;
        }
        // currentMultiplier is set only by OnShowPanel; before that it is 0, so no event is sent.
        if(currentMultiplier == 3)
        {
            SingletonBehaviour<AnalyticsManager>.Instance.SendEvent(AnalyticsEvent.WelcomeBackAB_X2VideoWatched);
        }
        else if(currentMultiplier == 4)
        {
            SingletonBehaviour<AnalyticsManager>.Instance.SendEvent(AnalyticsEvent.WelcomeBackAB_X3VideoWatched);
        }
    }
}
