/*
 * Assigns each new user once, either to the reference group or to one A/B test cohort picked by a
 * weighted random draw, and reapplies the saved cohort's overrides on later launches. State
 * persists in PlayerPrefs: ABTEST holds the cohort id or NONE_REFERENCE_GROUP, and
 * ABTestCurrentCohort holds the cohort index. Config.Start calls CheckIfABTestTurnedOff before
 * TryJoinToTestGroup, so a user whose cohort left the server config is moved to the reference
 * group first and the join step then skips them. Overrides go through ConfigHandler on the same
 * GameObject, and each step is appended to debugText.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Configuration
{
    public class ABTestsManager : MonoBehaviour
    {
        [SerializeField] private Text debugText;
        [SerializeField] private Text versionText;
        private List<ABTest> abTests;
        private ConfigHandler configHandler;
        /// <summary>
        /// Index of the chosen cohort; it keeps its previous value when no cumulative range
        /// contains the cohort draw.
        /// </summary>
        private int currentCohort = 0;

        /// <summary>
        /// Inspector-only inputs for the context-menu test methods below; testCohortsCount must not
        /// exceed the length of the weight list.
        /// </summary>
        public int testCohortsCount;
        public List<int> testCohortsWeightList;
        [Space(100)]
        [Header("TESTS")]
        public int testChance = 100;

        public void TryJoinToTestGroup(parseJSON config)
        {
            // A missing ABTEST key marks a user who was never assigned. Either branch below stores
            // a value, so the draw happens only once per install.
            if (!PlayerPrefs.HasKey("ABTEST"))
            {
                debugText.text += "\ntry join to test group";

                // ab_test_new_users is an integer percent. For example, 30 gives abTestChance 0.3
                // and NoTestChance 0.7, so the user joins when rnd exceeds 0.7, which is about 30%
                // of users. A non-integer string makes Convert.ToInt32 throw.
                float abTestChance = Convert.ToInt32(config.GetValue("ab_test_new_users")) / 100.0f;
                float NoTestChance = 1.0f - abTestChance;
                float rnd = UnityEngine.Random.value;
                debugText.text += "\nrandom number: " + rnd * 100;
                debugText.text += "\nchance to be in test group: " + abTestChance * 100;

                if (rnd > NoTestChance)
                {
                    debugText.text += "\nconnected to test group ";

                    abTests = config.aBTests;
                    int cohortCount = abTests.Count;
                    debugText.text += "\ncohorts count: " + cohortCount;

                    // Builds cumulative upper bounds: weights 50, 30 and 20 give 50, 80 and 100,
                    // which the draw out of 100 below is matched against.
                    List<float> cohortValues = new List<float>();
                    float cohortCurrentValue = 0.0f;
                    for (int i = 0; i < cohortCount; i++)
                    {
                        cohortValues.Add(abTests[i].CohortWeight + cohortCurrentValue);
                        cohortCurrentValue += abTests[i].CohortWeight;
                    }


                    float cohortRandomValue = UnityEngine.Random.value * 100;
                    debugText.text += "\nrandom cohort number: " + cohortRandomValue;
                    // Each cohort owns the range from the previous bound (exclusive) to its own
                    // bound (inclusive). For example, a draw of 65 falls in (50, 80] and picks
                    // index 1, while exactly 50 picks index 0. A draw above the total weight
                    // matches no range.
                    for (int i = 0; i < cohortValues.Count; i++)
                    {
                        if (i == 0)
                        {
                            if (cohortRandomValue <= cohortValues[i])
                            {
                                currentCohort = 0;
                                debugText.text += "\ncohort " + abTests[0].id + " selected";
                            }
                        }
                        else if (i > 0)
                        {
                            if (cohortRandomValue > cohortValues[i - 1] && cohortRandomValue <= cohortValues[i])
                            {
                                currentCohort = i;
                                debugText.text += "\ncohort " + abTests[i].id + " selected";

                            }
                        }
                    }
                    PlayerPrefs.SetInt("ABTestCurrentCohort", currentCohort);
                    Facebook.FacebookAnalyticsManager.SendJoinToABTestEvent(GetComponent<Config>().config.aBTests[currentCohort].id);
                    SingletonBehaviour<AnalyticsManager>.Instance.SendJoinToABTestPanel(GetComponent<Config>().config.aBTests[currentCohort].id);
                    debugText.text += "\nSend Facebook event JoinABTestPanel with paramether " + GetComponent<Config>().config.aBTests[currentCohort].id;
                    // The saved id, not the stored index, is what later launches and
                    // CheckIfABTestTurnedOff match against the current config.
                    SaveABTest(abTests[currentCohort].id);
                    ApplyABTestParamethers(abTests[currentCohort].Paramethers, abTests[currentCohort].id);
                }
                else
                {
                    PlayerPrefs.SetString("ABTEST", "NONE_REFERENCE_GROUP");
                    debugText.text += "\n reference group selected (no ab tests for this user)";
                }
            }
            else if (PlayerPrefs.GetString("ABTEST") != "NONE_REFERENCE_GROUP")
            {
                string savedABTestName = PlayerPrefs.GetString("ABTEST");
                currentCohort = PlayerPrefs.GetInt("ABTestCurrentCohort");         
                List<ABTest> currentTests = GetComponent<Config>().config.aBTests;
                for (int i = 0; i < currentTests.Count; i++)
                {
                    if (currentTests[i].id == savedABTestName)
                    {
                        ApplyABTestParamethers(currentTests[i].Paramethers, currentTests[i].id);
                    }
                }
      
            }
        }

        /// <summary>
        /// Takes the ids of the tests in the current config. PlayerPrefs.GetString returns an empty
        /// string for a missing key, so users who were never assigned are skipped.
        /// </summary>
        public void CheckIfABTestTurnedOff(List<string> currTestNames)
        {
            debugText.text += "\ncheck if ab test turned off";
            if (PlayerPrefs.GetString("ABTEST") != string.Empty)
            {
                string savedABTestName = PlayerPrefs.GetString("ABTEST");
                bool isTestTurnedOn = false;
                for (int i = 0; i < currTestNames.Count; i++)
                {
                    if (currTestNames[i] == savedABTestName)
                    {
                        isTestTurnedOn = true;
                        break;
                    }
                }
                if (isTestTurnedOn)
                {
                    debugText.text += "\ncurrent abTest TURN ON";
                }
                else
                {
                    debugText.text += "\ncurrent abTest TURN OFF";
                }
                // When the saved name is absent from the list, the base config is restored through
                // ConfigHandler and the user is moved to the reference group. NONE_REFERENCE_GROUP
                // is matched the same way, so unless a test uses that id, reference users also
                // pass through here on each launch and keep the same value.
                if (!isTestTurnedOn)
                {
                    if (configHandler == null)
                    {
                        configHandler = GetComponent<ConfigHandler>();
                    }
                    configHandler.ApplyConfig(GetComponent<Config>().config);
                    PlayerPrefs.SetString("ABTEST", "NONE_REFERENCE_GROUP");
                    debugText.text += "\n move user to default config (reference group)";
                }
            }
        }

        private void SaveABTest(string testName)
        {
            PlayerPrefs.SetString("ABTEST", testName);
            debugText.text += "\n" + testName + " abTest saved";
        }

        /// <summary>
        /// Appends the cohort id to versionText, then passes each key/value pair to
        /// ConfigHandler.ApplyParametherFromABTest in the dictionary's enumeration order.
        /// </summary>
        private void ApplyABTestParamethers(Dictionary<string, string> paramethers, string cohortName)
        {
            versionText.text += cohortName;
            if (configHandler == null)
            {
                configHandler = GetComponent<ConfigHandler>();
            }
            for (int i = 0; i < paramethers.Count; i++)
            {
                configHandler.ApplyParametherFromABTest(paramethers.ElementAt(i).Key, paramethers.ElementAt(i).Value);
                debugText.text += "\nparamether " + paramethers.ElementAt(i).Key + " with value: " + paramethers.ElementAt(i).Value + " applied";
            }
        }

        /// <summary>
        /// Editor check of the join draw that uses testChance in place of the server percent and
        /// prints each intermediate value and whether the user would join.
        /// </summary>
        [ContextMenu("Test_TryJoinToTestGroup")]
        public void Test_TryJoinToTestGroup()
        {
            print("chance " + testChance);
            float abTestChance = testChance / 100.0f;
            print("fraction " + abTestChance);
            float NotabTestChance = 1.0f - abTestChance;
            print("joinToTestGroupChance " + NotabTestChance);
            float rnd = UnityEngine.Random.value;
            print("rnd " + rnd);
            if (rnd > NotabTestChance)
            {
                print("success");
            }
            else
            {
                print("failed");
            }
        }

        /// <summary>
        /// Editor check of the cohort draw that uses the inspector weight list with the same
        /// cumulative bounds and range test as TryJoinToTestGroup, printing the matching cohort.
        /// </summary>
        [ContextMenu("Test_JoinToCohorts")]
        public void Test_JoinToCohorts()
        {
            List<float> cohortValues = new List<float>();
            float cohortCurrentValue = 0.0f;
            for (int i = 0; i < testCohortsCount; i++)
            {
                cohortValues.Add(testCohortsWeightList[i] + cohortCurrentValue);
                cohortCurrentValue += testCohortsWeightList[i];
            }
            float cohortRandomValue = UnityEngine.Random.value * 100;
            print("random number " + cohortRandomValue);
            for (int i = 0; i < cohortValues.Count; i++)
            {
                if (i == 0)
                {
                    if (cohortRandomValue <= cohortValues[i])
                    {
                        print("user in cohort 0");
                    }
                }
                else if (i > 0)
                {
                    if (cohortRandomValue > cohortValues[i - 1] && cohortRandomValue <= cohortValues[i])
                    {
                        print("user in cohort " + i);
                    }
                }
            }
        }
    }
}
