/*
 * Inspector context-menu helpers that parse the two date strings and store each as
 * DateTime.ToBinary() printed in decimal, under the PlayerPrefs keys QuitTime and
 * TimeToDoubleEffectEnd.
 */
using UnityEngine;
using System;
namespace Ads.WelcomeBack
{
	public class WelcomeBackTest : MonoBehaviour
	{
		public string quitTime = "02/05/2019 14:28:17";
		public string timeToDoubleProdEnd = "02/05/2019 14:28:17";

		[ContextMenu("Set Quit Time")]
		public void SetQuitTime()
		{
			// Parsing follows the device's current culture, so the day and month order depends on
			// the machine.
			var date = Convert.ToDateTime(quitTime);
			var time = date.ToBinary();

			PlayerPrefs.SetString("QuitTime", time.ToString());
		}

		[ContextMenu("Set Time To DoubleProd End")]
		public void SetTimeToDoubleProdEnd()
		{
			var date = Convert.ToDateTime(timeToDoubleProdEnd);
			var time = date.ToBinary();

			PlayerPrefs.SetString("TimeToDoubleEffectEnd", time.ToString());
		}
	}	
}
