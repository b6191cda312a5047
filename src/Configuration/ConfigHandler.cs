using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Configuration
{
    /// <summary>
    /// Holds the settings in force: every key of the config applied last, with the split-test
    /// values applied over it.
    /// </summary>
    public class ConfigHandler : MonoBehaviour
    {
        private Dictionary<string, string>
            settings = new Dictionary<string, string>();

        public void ApplyConfig(parseJSON config)
        {
            foreach (KeyValuePair<string, string> paramether in config.Paramethers)
            {
                this.settings[paramether.Key] = paramether.Value;
            }
            Debug.Log("config applied: " + string.Join(", ", this.settings.Select(p => p.Key + "=" + p.Value)));
        }

        public void ApplyParametherFromABTest(string paramether, string value)
        {
            this.settings[paramether] = value;
            Debug.Log("config applied from ab test: " + paramether + "=" + value);
        }
    }
}
