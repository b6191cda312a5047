/*
 * Drives the welcome-back helpers, the cloud spawner and the box minigame through console
 * commands, checking prefs, analytics lines, object positions and UI text.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityStandIn;
using Xunit;

/// <summary>
/// The welcome-back helpers, the clouds and the pick-a-box minigame.
/// </summary>
public class SceneryTests : SceneTest
{
    [Fact]
    public void WelcomeBackTest_WritesBothTimesAsBinaryText()
    {
        // The quit time is given as month/day/year text.
        Start("set WelcomeBack quitTime 12/24/2026 18:30:00", "WelcomeBack SetQuitTime", "WelcomeBack SetTimeToDoubleProdEnd");

        Assert.Equal(new DateTime(2026, 12, 24, 18, 30, 0).ToBinary().ToString(), PlayerPrefs.GetString("QuitTime"));
        // The double-effect end is expected at a fixed time that does not depend on the quit time
        // set above.
        Assert.Equal(new DateTime(2019, 2, 5, 14, 28, 17).ToBinary().ToString(), PlayerPrefs.GetString("TimeToDoubleEffectEnd"));
    }

    [Fact]
    public void WelcomeBackPanel_ReportsTheMultiplierHandedOut_UnlessTheTestIsOff()
    {
        string output = Start("WelcomeBack OnShowPanel", "WelcomeBack OnVideoWatched");
        Assert.Contains("[Analytics] WelcomeBackAB_ShowX2Panel", output);
        Assert.Contains("[Analytics] WelcomeBackAB_X2VideoWatched", output);

        // With the test disabled, the same two calls print no analytics at all.
        Assert.DoesNotContain("[Analytics]", Run("set WelcomeBack abTestEnable false", "WelcomeBack OnShowPanel", "WelcomeBack OnVideoWatched"));
    }

    [Fact]
    public void Clouds_SpawnEveryRepeatRate_DriftLeft_AndGoAtTheDespawnCollider()
    {
        Start("wait 3.02");
        GameObject first = Host.Roots.Single(go => go.name.EndsWith("(Clone)"));
        // A cloud at 2.995 after 3.02 seconds fits a spawn at x 3 drifting 0.25 units per second.
        Assert.Equal(2.995f, first.transform.position.x, 3);
        Assert.Contains(first.transform.position.y, new[] { 1.5f, 3f, 4.5f });

        Run("wait 17.9");
        // 17.9 seconds at 0.25 units per second moves it 4.475, from 2.995 to -1.48.
        Assert.Equal(-1.48f, first.transform.position.x, 3);
        Assert.Equal(6, Host.Roots.Count(go => go.name.EndsWith("(Clone)")));
        Run("wait 0.2");
        Assert.DoesNotContain(first, Host.Roots);
        // The count stays at six because one cloud is destroyed as another spawns, which fits a
        // spawn every 3 seconds.
        Assert.Equal(6, Host.Roots.Count(go => go.name.EndsWith("(Clone)")));
    }

    [Fact]
    public void Box_ShowsItsReward_BouncesAfterHalfASecond_AndAPickGrantsIt()
    {
        Start("Box1 SetReward 1500", "Box2 SetReward 250000", "Box1 OnGameStart");
        Assert.Equal("1.5K", TextOf("Box1Reward/Box1RewardText"));
        // The reward stays hidden at scale zero until the box is picked.
        Assert.Equal(Vector3.zero, Find("Box1Reward").transform.localScale);
        Assert.False(Find("Box1").GetComponent<Animator>().enabled);
        Assert.Contains("Box1 animation: Start", Run("wait 0.5"));
        Assert.True(Find("Box1").GetComponent<Animator>().enabled);

        string output = Run("Box1 OnPick", "Box2 OnPick");
        Assert.Equal(Vector3.one, Find("Box1Reward").transform.localScale);
        // The two rewards add up to 251500, shown as 251.5K.
        Assert.Equal("251.5K", TextOf("Coins"));
        Assert.Contains("sound: BoxOpen", output);
    }

    [Fact]
    public void Box_RewardThatIsNotADouble_Throws()
    {
        Assert.Contains("InvalidCastException", Start("Box3 SetReward abc"));
        // After the failed cast the reward text is left empty.
        Assert.Equal("", TextOf("Box3Reward/Box3RewardText"));
    }
}
