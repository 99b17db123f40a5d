/*
 * Builds a key-to-text lookup by asking the project's string resources for each requested key in
 * the current UI culture.
 */
using System;
using System.Collections.Generic;
using System.Resources;

namespace pc_notification
{
    public class LocalizationHelper
    {
        /// <summary>
        /// Retrieves localized strings for a given list of keys based on the current culture
        /// </summary>
        /// <param name="keys">List of resource keys to retrieve</param>
        /// <returns>Dictionary mapping the resource keys to their localized values</returns>
        public static Dictionary<string, string> getTranslationsForStrings(List<string> keys)
        {
            // Reads the same embedded resources as the cached manager on Resources.
            ResourceManager resourceManager = new ResourceManager(typeof(Properties.Resources));

            Dictionary<string, string> translations = new Dictionary<string, string>();

            foreach (var key in keys)
            {
                try
                {
                    // Get the resource for the specific key and current culture
                    string value = resourceManager.GetString(key);
                    // A repeated key overwrites instead of throwing, and a key with no resource
                    // stores null. A lookup that throws, such as a null key, leaves that key out.
                    translations[key] = value;
                }
                catch (Exception)
                {
                }
            }

            return translations;
        }
    }

}
