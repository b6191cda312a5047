/*
 * Tests the remote config and A/B test assignment by starting the game against a served config,
 * sometimes edited through ServeConfig, and then checking printed output, the DebugText and
 * VersionText labels, PlayerPrefs and the save file. Each test gets a fresh data folder. A second
 * Start in the same test restarts the game on that folder, so prefs and cached files from the
 * first run carry into the second. Cohort names and the lines their configs print are kept in
 * parallel arrays indexed by CohortOf.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The remote config and split tests.
/// </summary>
public class ConfigTests : SceneTest
{
    /// <summary>
    /// The index of a name here is the cohort number the game stores under ABTestCurrentCohort.
    /// </summary>
    private static readonly string[]
        cohorts = { "ads_often", "no_banner", "fast_boxes" };
    /// <summary>
    /// Same order as cohorts: the line printed when that cohort's config is applied.
    /// </summary>
    private static readonly string[]
        cohortValues = { "interstitials_frequency=120", "banner_enabled=false", "BoosterBoxTimeMin=60" };

    private static int CohortOf(float roll)
    {
        // Cumulative bands 50, 30 and 20 points wide: a roll of 65 gives 1 (no_banner), exactly 80
        // still gives 1, and 80.5 gives 2.
        return roll <= 50 ? 0 : roll <= 80 ? 1 : 2;
    }

    [Fact]
    public void Download_IsParsedOverTheDefaults_CachedAndApplied()
    {
        string output = Start("wait 0.1");

        Assert.Contains("interstitials_frequency=240", output);
        Assert.Contains("x2timeboost_bonus=false", output);
        Assert.Contains(" id no_banner CohortWeight 30", TextOf("DebugText"));
        // The cached copy keeps the value as a JSON string, "240", not a number.
        Assert.Contains("\"interstitials_frequency\": \"240\"", File.ReadAllText(Path.Combine(this.DataDir, "save.txt")));

        // A weight written with a decimal comma is expected to be read as 12.5.
        ServeConfig(config => config["ABTests"][1]["CohortWeight"] = "12,5");
        Start("wait 0.1");
        Assert.Contains(" id no_banner CohortWeight 12.5", TextOf("DebugText"));
    }

    [Fact]
    public void Offline_OnlyAPlayerWithATestState_GetsTheCachedConfig()
    {
        // A chance of 0 puts the first run's player in the reference group, which leaves a test
        // state in the prefs.
        ServeConfig(config => config["DefaultValues"]["ab_test_new_users"] = "0");
        Start("wait 0.1");
        // With no web folder the next start has no server to download from.
        Environment.SetEnvironmentVariable("GAME_WEB_DIR", null);

        string output = Start("wait 0.1");
        Assert.Contains("config loaded from file", TextOf("DebugText"));
        Assert.Contains("interstitials_frequency=240", output);

        // Removing the prefs drops the test state, so the cache is ignored and the default 300
        // applies.
        File.Delete(Path.Combine(this.DataDir, "PlayerPrefs.json"));
        output = Start("wait 0.1");
        Assert.DoesNotContain("config loaded from file", TextOf("DebugText"));
        Assert.Contains("interstitials_frequency=300", output);
    }

    [Fact]
    public void NewPlayer_JoinsTheCohortOfTheRoll_AndGetsItAgainOnReturn()
    {
        // A chance of 100 makes joining certain, while the seed fixes which roll comes up.
        ServeConfig(config => config["DefaultValues"]["ab_test_new_users"] = "100");
        UnityEngine.Random.InitState(3);
        string output = Start("wait 0.1");
        // The roll is read back from the debug text rather than hard-coded, so the expected cohort
        // follows whatever roll the seed gives.
        int cohort = CohortOf(NumberAfter("random cohort number: ", TextOf("DebugText")));

        Assert.Equal(cohorts[cohort], PlayerPrefs.GetString("ABTEST"));
        Assert.Equal(cohort, PlayerPrefs.GetInt("ABTestCurrentCohort"));
        Assert.Contains("[Facebook] JoinABTestPanel {cohort: " + cohorts[cohort] + "}", output);
        Assert.Contains("[Analytics] JoinToABTestPanel {cohort: " + cohorts[cohort] + "}", output);
        Assert.Contains("config applied from ab test: " + cohortValues[cohort], output);
        Assert.Equal("v1.0 " + cohorts[cohort], TextOf("VersionText"));

        // On a return visit no join event is sent again, but the same cohort's values are still
        // applied.
        output = Start("wait 0.1");
        Assert.DoesNotContain("[Facebook]", output);
        Assert.Contains("config applied from ab test: " + cohortValues[cohort], output);
        Assert.Equal("v1.0 " + cohorts[cohort], TextOf("VersionText"));
    }

    [Fact]
    public void NewPlayer_OutsideTheChance_IsMarkedReferenceGroup()
    {
        ServeConfig(config => config["DefaultValues"]["ab_test_new_users"] = "0");
        string output = Start("wait 0.1");

        Assert.Equal("NONE_REFERENCE_GROUP", PlayerPrefs.GetString("ABTEST"));
        Assert.False(PlayerPrefs.HasKey("ABTestCurrentCohort"));
        Assert.DoesNotContain("[Facebook]", output);
        // A reference-group player gets no cohort suffix after the version.
        Assert.Equal("v1.0 ", TextOf("VersionText"));
    }

    [Fact]
    public void TesterWhoseTestIsGone_MovesToTheReferenceGroup_WithTheDefaultsAgain()
    {
        // The prefs name a test that the served config does not contain.
        PlayerPrefs.SetString("ABTEST", "retired_test");
        PlayerPrefs.SetInt("ABTestCurrentCohort", 1);
        string output = Start("wait 0.1");

        Assert.Contains("current abTest TURN OFF", TextOf("DebugText"));
        Assert.Equal("NONE_REFERENCE_GROUP", PlayerPrefs.GetString("ABTEST"));
        Assert.Equal(2, Regex.Matches(output, "config applied: ").Count);
        Assert.DoesNotContain("config applied from ab test", output);
    }

    [Fact]
    public void EditorChecks_PrintTheirRoll_AndTheOutcomeThatItGives()
    {
        Start("set Config testChance 30");
        for (int seed = 0; seed < 20; seed++)
        {
            UnityEngine.Random.InitState(seed);
            string output = Run("Config Test_TryJoinToTestGroup", "Config Test_JoinToCohorts");

            // With testChance 30, only rolls above 0.7 succeed: 0.75 succeeds and exactly 0.7
            // fails.
            Assert.Contains(NumberAfter("rnd ", output) > 0.7f ? "success" : "failed", output);
            // The editor's cohort roll uses the same bands as CohortOf.
            Assert.Contains("user in cohort " + CohortOf(NumberAfter("random number ", output)), output);
        }
    }
}
