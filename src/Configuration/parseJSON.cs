/*
 * Holds the game's tunable parameters as strings, seeded by the constructor with a fixed set of
 * defaults, plus the list of A/B test cohorts, which stays null until Config's parser assigns it.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace Configuration
{
	public class parseJSON
	{
		public Dictionary<string, string> Paramethers;
		public List<ABTest> aBTests;

		public parseJSON()
		{
			Dictionary<string, string> _jsonData = new Dictionary<string, string>();
			_jsonData.Add("interstitials_level_up", "true");
			_jsonData.Add("interstitials_upgrade", "true");
			_jsonData.Add("banner_enabled", "true");
			_jsonData.Add("interstitials_frequency", "300");
			_jsonData.Add("interstitials_first_time_delay", "120");
			_jsonData.Add("interstitials_first_level_up", "3");
			_jsonData.Add("bonus_frequency_pinata_first", "180");
			_jsonData.Add("bonus_frequency_pinata_second", "240");
			_jsonData.Add("bonus_frequency_pinata_third", "300");
			_jsonData.Add("weapons_delivery_weapons_count", "18");
			_jsonData.Add("instant_bonus_magnet", "true");
			_jsonData.Add("instant_bonus_fast_spawn", "true");
			_jsonData.Add("instant_bonus_coins", "true");
			_jsonData.Add("x2timeboost_bonus", "false");
			_jsonData.Add("level_up", "true");
			_jsonData.Add("ab_test_new_users", "100");
			_jsonData.Add("BoosterBoxTimeMin", "100");
			_jsonData.Add("BoosterBoxTimeMax", "120");
			Paramethers = _jsonData;
		}

		/// <summary>
		/// Overwrites only keys the constructor added, so the key set never grows and any unknown
		/// name is dropped.
		/// </summary>
		public void SetParamether(string paramether, string val){
			if (Paramethers.ContainsKey(paramether)){
				Paramethers[paramether] = val;
			}
		}

		public string GetValue(string paramether){
			// This is a plain indexer lookup, so a name outside the seeded set throws
			// KeyNotFoundException.
			return Paramethers[paramether];
		}
    }
}
