/*
 * Loads the remote game configuration at startup, parses it into a parseJSON of default values
 * plus A/B test cohorts, and hands it to ConfigHandler and ABTestsManager on the same GameObject.
 * A successful download is parsed and then cached to save.txt under persistentDataPath. When the
 * download fails, the cached copy is parsed only for users who already have an ABTEST key; for
 * everyone else the constructor defaults stay. The apply, turned-off check and join steps then run
 * in that order on whatever config resulted.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace Configuration
{
    public class Config : MonoBehaviour
    {
        [SerializeField] private Text debugText;

        /// <summary>
        /// Starts with parseJSON's built-in defaults; Processjson overwrites the known keys and
        /// fills aBTests.
        /// </summary>
        public parseJSON config = new parseJSON();
        // Use this for initialization
        IEnumerator Start()
        {
            string url = "https://config.example/game/BladesConfig.json";
            WWW www = new WWW(url);
            // Suspends the coroutine until the download finishes; error stays null on success.
            yield return www;
            if(www.error == null)
            {
                debugText.text += "\nconfig loaded from server:  " + url + " \n";
                Processjson(www.text);
                // The raw text is cached only after it has parsed, so a reply that makes
                // Processjson throw ends the coroutine before anything is saved.
                SaveConfigToFile(www.text);
            }
            else
            {
                Debug.Log("ERROR: " + www.error);
                // The cache is read only for users already placed by ABTestsManager, so their
                // saved cohort id can still be matched when the download fails.
                if(PlayerPrefs.HasKey("ABTEST"))
                {
                    LoadConfigFromFile();
                }
            }

            // Order matters: base values are applied first, then a user whose saved test has
            // vanished is reset to the reference group, and only then does the join step run,
            // which draws only for users with no ABTEST key.
            GetComponent<ConfigHandler>().ApplyConfig(config);
            CheckIfABTestsTurnedOff();
            GetComponent<ABTestsManager>().TryJoinToTestGroup(config);
        }

        /// <summary>
        /// Collects the ids of the currently configured tests for ABTestsManager to compare with
        /// the saved one.
        /// </summary>
        void CheckIfABTestsTurnedOff()
        {
            List<string> currTestNames = new List<string>();
            for (int i = 0; i < config.aBTests.Count; i++)
            {
                currTestNames.Add(config.aBTests[i].id);
            }
            GetComponent<ABTestsManager>().CheckIfABTestTurnedOff(currTestNames);
        }

        /// <summary>
        /// Copies each listed key under DefaultValues into config as a string. x2timeboost_bonus is
        /// not read here, so it keeps its built-in value.
        /// </summary>
        private void Processjson(string jsonString)
		{
			JsonData jsonData = JsonMapper.ToObject(jsonString);
			if (jsonData["DefaultValues"]["interstitials_level_up"] != null)
				config.SetParamether("interstitials_level_up", jsonData["DefaultValues"]["interstitials_level_up"].ToString());
			if (jsonData["DefaultValues"]["interstitials_upgrade"] != null)
				config.SetParamether("interstitials_upgrade", jsonData["DefaultValues"]["interstitials_upgrade"].ToString());
			if (jsonData["DefaultValues"]["banner_enabled"] != null)
				config.SetParamether("banner_enabled", jsonData["DefaultValues"]["banner_enabled"].ToString());
			if (jsonData["DefaultValues"]["interstitials_frequency"] != null)
				config.SetParamether("interstitials_frequency", jsonData["DefaultValues"]["interstitials_frequency"].ToString());
			if (jsonData["DefaultValues"]["interstitials_first_time_delay"] != null)
				config.SetParamether("interstitials_first_time_delay", jsonData["DefaultValues"]["interstitials_first_time_delay"].ToString());
			if (jsonData["DefaultValues"]["interstitials_first_level_up"] != null)
				config.SetParamether("interstitials_first_level_up", jsonData["DefaultValues"]["interstitials_first_level_up"].ToString());
			if (jsonData["DefaultValues"]["bonus_frequency_pinata_first"] != null)
				config.SetParamether("bonus_frequency_pinata_first", jsonData["DefaultValues"]["bonus_frequency_pinata_first"].ToString());
			if (jsonData["DefaultValues"]["bonus_frequency_pinata_second"] != null)
				config.SetParamether("bonus_frequency_pinata_second", jsonData["DefaultValues"]["bonus_frequency_pinata_second"].ToString());
			if (jsonData["DefaultValues"]["bonus_frequency_pinata_third"] != null)
				config.SetParamether("bonus_frequency_pinata_third", jsonData["DefaultValues"]["bonus_frequency_pinata_third"].ToString());
			if (jsonData["DefaultValues"]["weapons_delivery_weapons_count"] != null)
				config.SetParamether("weapons_delivery_weapons_count", jsonData["DefaultValues"]["weapons_delivery_weapons_count"].ToString());
			if (jsonData["DefaultValues"]["instant_bonus_magnet"] != null)
				config.SetParamether("instant_bonus_magnet", jsonData["DefaultValues"]["instant_bonus_magnet"].ToString());
			if (jsonData["DefaultValues"]["instant_bonus_fast_spawn"] != null)
				config.SetParamether("instant_bonus_fast_spawn", jsonData["DefaultValues"]["instant_bonus_fast_spawn"].ToString());
			if (jsonData["DefaultValues"]["instant_bonus_coins"] != null)
				config.SetParamether("instant_bonus_coins", jsonData["DefaultValues"]["instant_bonus_coins"].ToString());
			if (jsonData["DefaultValues"]["level_up"] != null)
				config.SetParamether("level_up", jsonData["DefaultValues"]["level_up"].ToString());
			if (jsonData["DefaultValues"]["ab_test_new_users"] != null)
				config.SetParamether("ab_test_new_users", jsonData["DefaultValues"]["ab_test_new_users"].ToString());
			if (jsonData["DefaultValues"]["BoosterBoxTimeMin"] != null)
				config.SetParamether("BoosterBoxTimeMin", jsonData["DefaultValues"]["BoosterBoxTimeMin"].ToString());
			if (jsonData["DefaultValues"]["BoosterBoxTimeMax"] != null)
				config.SetParamether("BoosterBoxTimeMax", jsonData["DefaultValues"]["BoosterBoxTimeMax"].ToString());
			//Get json for ab tests
			if (jsonData["ABTests"].Count > 0)
			{
				// A non-empty ABTests array replaces the whole cohort list; an empty array leaves
				// aBTests as it was.
				config.aBTests = new List<ABTest>();
				for(int i = 0; i < jsonData["ABTests"].Count; i++)
				{
					ABTest tempTest = new ABTest();
					// This id is what the user's ABTEST key is matched against on later launches.
					tempTest.id = jsonData["ABTests"][i]["id"].ToString();
					string currCohortWeight = jsonData["ABTests"][i]["CohortWeight"].ToString();

					// Weights may arrive with either a comma or a dot as the decimal separator.
					// For example, "33,5" becomes "33.5" and parses as 33.5 with the invariant
					// culture. A weight with neither separator is parsed with the current culture,
					// as for an integer such as "20".
					if(currCohortWeight.Contains(","))
					{
						tempTest.CohortWeight = float.Parse(currCohortWeight.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
					}
					else if(currCohortWeight.Contains("."))
					{
						tempTest.CohortWeight = float.Parse(currCohortWeight, System.Globalization.CultureInfo.InvariantCulture);
					}
					else
					{
						tempTest.CohortWeight = float.Parse(currCohortWeight) ;
					}
					
					// Only keys present in this cohort's values object become overrides, so a
					// cohort changes just the parameters it lists. Each key is checked once, so
					// Add never meets a duplicate.
					Dictionary<string, string> _currParamethers = new Dictionary<string, string>();
					if (jsonData["ABTests"][i]["values"].Keys.Contains("interstitials_level_up"))
						_currParamethers.Add("interstitials_level_up", jsonData["ABTests"][i]["values"]["interstitials_level_up"].ToString());
					if (jsonData["ABTests"][i]["values"].Keys.Contains("interstitials_upgrade"))
						_currParamethers.Add("interstitials_upgrade", jsonData["ABTests"][i]["values"]["interstitials_upgrade"].ToString());
					if (jsonData["ABTests"][i]["values"].Keys.Contains("banner_enabled"))
						_currParamethers.Add("banner_enabled", jsonData["ABTests"][i]["values"]["banner_enabled"].ToString());
					if (jsonData["ABTests"][i]["values"].Keys.Contains("interstitials_frequency"))
						_currParamethers.Add("interstitials_frequency", jsonData["ABTests"][i]["values"]["interstitials_frequency"].ToString());
					if (jsonData["ABTests"][i]["values"].Keys.Contains("interstitials_first_time_delay"))
						_currParamethers.Add("interstitials_first_time_delay", jsonData["ABTests"][i]["values"]["interstitials_first_time_delay"].ToString());
					if (jsonData["ABTests"][i]["values"].Keys.Contains("interstitials_first_level_up"))
						_currParamethers.Add("interstitials_first_level_up", jsonData["ABTests"][i]["values"]["interstitials_first_level_up"].ToString());
					if (jsonData["ABTests"][i]["values"].Keys.Contains("bonus_frequency_pinata_first"))
						_currParamethers.Add("bonus_frequency_pinata_first", jsonData["ABTests"][i]["values"]["bonus_frequency_pinata_first"].ToString());
					if (jsonData["ABTests"][i]["values"].Keys.Contains("bonus_frequency_pinata_second"))
						_currParamethers.Add("bonus_frequency_pinata_second", jsonData["ABTests"][i]["values"]["bonus_frequency_pinata_second"].ToString());
					if (jsonData["ABTests"][i]["values"].Keys.Contains("bonus_frequency_pinata_third"))
						_currParamethers.Add("bonus_frequency_pinata_third", jsonData["ABTests"][i]["values"]["bonus_frequency_pinata_third"].ToString());
					if (jsonData["ABTests"][i]["values"].Keys.Contains("weapons_delivery_weapons_count"))
						_currParamethers.Add("weapons_delivery_weapons_count", jsonData["ABTests"][i]["values"]["weapons_delivery_weapons_count"].ToString());
					if (jsonData["ABTests"][i]["values"].Keys.Contains("instant_bonus_magnet"))
						_currParamethers.Add("instant_bonus_magnet", jsonData["ABTests"][i]["values"]["instant_bonus_magnet"].ToString());
					if (jsonData["ABTests"][i]["values"].Keys.Contains("instant_bonus_fast_spawn"))
						_currParamethers.Add("instant_bonus_fast_spawn", jsonData["ABTests"][i]["values"]["instant_bonus_fast_spawn"].ToString());
					if (jsonData["ABTests"][i]["values"].Keys.Contains("instant_bonus_coins"))
						_currParamethers.Add("instant_bonus_coins", jsonData["ABTests"][i]["values"]["instant_bonus_coins"].ToString());
					if (jsonData["ABTests"][i]["values"].Keys.Contains("level_up"))
						_currParamethers.Add("level_up", jsonData["ABTests"][i]["values"]["level_up"].ToString());
					if (jsonData["ABTests"][i]["values"].Keys.Contains("BoosterBoxTimeMin"))
						_currParamethers.Add("BoosterBoxTimeMin", jsonData["ABTests"][i]["values"]["BoosterBoxTimeMin"].ToString());
					if (jsonData["ABTests"][i]["values"].Keys.Contains("BoosterBoxTimeMax"))
						_currParamethers.Add("BoosterBoxTimeMax", jsonData["ABTests"][i]["values"]["BoosterBoxTimeMax"].ToString());

					tempTest.Paramethers = _currParamethers;

					config.aBTests.Add(tempTest);
				}
			}
			// The parsed values are echoed to debugText on every parse, including a parse from the
			// cache.
			DebugValues();
		}

		/// <summary>
		/// Lists every parameter the constructor seeds, including x2timeboost_bonus, then each
		/// cohort's id and weight; all these GetValue names exist in the seeded set.
		/// </summary>
		void DebugValues()
		{
			debugText.text += "\ninterstitials_level_up " + config.GetValue("interstitials_level_up")
			+ "\n interstitials_upgrade " + config.GetValue("interstitials_upgrade")
			+ "\n banner_enabled " + config.GetValue("banner_enabled")
			+ "\n interstitials_frequency " + config.GetValue("interstitials_frequency")
			+ "\n interstitials_first_time_delay " + config.GetValue("interstitials_first_time_delay")
			+ "\n interstitials_first_level_up " + config.GetValue("interstitials_first_level_up")
			+ "\n bonus_frequency_pinata_first " + config.GetValue("bonus_frequency_pinata_first")
			+ "\n bonus_frequency_pinata_second " + config.GetValue("bonus_frequency_pinata_second")
			+ "\n bonus_frequency_pinata_third " + config.GetValue("bonus_frequency_pinata_third")
			+ "\n weapons_delivery_weapons_count " + config.GetValue("weapons_delivery_weapons_count")
			+"\n BoosterBoxTimeMin " + config.GetValue("BoosterBoxTimeMin")
			+"\n BoosterBoxTimeMax " + config.GetValue("BoosterBoxTimeMax")
			+ "\n instant_bonus_magnet " + config.GetValue("instant_bonus_magnet")
			+ "\n instant_bonus_fast_spawn " + config.GetValue("instant_bonus_fast_spawn")
			+ "\n instant_bonus_coins " + config.GetValue("instant_bonus_coins")
			+ "\nx2timeboost_bonus " + config.GetValue("x2timeboost_bonus")
			+ "\n level_up " + config.GetValue("level_up")
			+ "\n ab_test_new_users " + config.GetValue("ab_test_new_users")
			+ "\n";

			//then debug ab tests
			debugText.text += "\n \nAB Tests:";

            for(int i = 0; i < config.aBTests.Count; i++)
            {
                debugText.text += "\n id " + config.aBTests[i].id + " CohortWeight " + config.aBTests[i].CohortWeight;
            }
			debugText.text += "\n";
		}

		/// <summary>
		/// Overwrites save.txt with the raw JSON, so the cache holds the most recent download that
		/// parsed.
		/// </summary>
		void SaveConfigToFile(string saveStr){
			string fullPath = Application.persistentDataPath + "/save.txt";
			System.IO.File.WriteAllText(fullPath, saveStr);
			debugText.text += "\nconfig saved to file";
		}

		/// <summary>
		/// Reparses the cached JSON through the same Processjson path; if save.txt does not exist,
		/// nothing changes and the defaults remain.
		/// </summary>
		void LoadConfigFromFile()
		{
			string fullPath = Application.persistentDataPath + "/save.txt";
			if (System.IO.File.Exists(fullPath))
			{
				string content = System.IO.File.ReadAllText(fullPath);
				Processjson(content);
				debugText.text += "\nconfig loaded from file";
			}
		}
    }
}
