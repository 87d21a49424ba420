/*
 * Reads every key=value line of the English text asset once, when the singleton is built. Lookups
 * are then answered from that dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// Texts by key, from Resources/Localization/en.txt ("key=value" lines).
    /// </summary>
    public class LocalizationManager : Singleton<LocalizationManager>
    {
        readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public LocalizationManager()
        {
            foreach (string line in Resources.Load<TextAsset>("Localization/en").text.Split('\n'))
            {
                int separator = line.IndexOf('=');
                // Lines with no '=', or with '=' first, are skipped. For a repeated key, the last
                // line wins. Splitting at the first '=' lets values contain '=', and Trim drops a
                // trailing '\r'.
                if (separator > 0)
                    texts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
            }
        }

        /// <summary>
        /// A missing key gives "?".
        /// </summary>
        public string Get(string key)
        {
            string text;
            return texts.TryGetValue(key, out text) ? text : "?";
        }
    }
}
