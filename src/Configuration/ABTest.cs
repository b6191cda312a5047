/*
 * One A/B test cohort: its id, its selection weight out of 100, and its parameter overrides by
 * key.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
    public class ABTest
    {
        public string id;
        public float CohortWeight;
        public Dictionary<string, string> Paramethers;
    }
}
