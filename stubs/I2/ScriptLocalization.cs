// Stands in for I2 Localization's ScriptLocalization: English terms from StreamingAssets/Terms.json, loaded once.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace I2.Loc
{
    public static class ScriptLocalization
    {
        static Dictionary<string, string> terms;

        /// <summary>A missing term gives the term itself, as I2 shows an untranslated key.</summary>
        public static string Get(string Term)
        {
            if (terms == null)
            {
                string path = Application.streamingAssetsPath + "/Terms.json";
                terms = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
            }
            string text;
            return Term != null && terms.TryGetValue(Term, out text) ? text : Term;
        }
    }
}
