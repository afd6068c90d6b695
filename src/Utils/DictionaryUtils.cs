/*
 * Flattens a string dictionary into text with one "key: value" line per entry, each line ending in
 * a newline.
 */
using System;
using System.Collections.Generic;

namespace SollaRia.Utils
{
    public class DictionaryUtils
    {
        public static string ToString(Dictionary<string, string> properties = null)
        {
            // A null dictionary gives an empty string, and an exception during the loop returns
            // whatever text was built so far; {"a":"1","b":"2"} gives "a: 1\nb: 2\n", in the
            // dictionary's enumeration order.
            string eventProperties = string.Empty;
            try
            {
                if (properties != null)
                {
                    foreach (var item in properties)
                    {
                        eventProperties += $"{item.Key}: {item.Value}\n";
                    }
                }
            }
            catch (Exception)
            { }
            return eventProperties;
        }
    }
}
