/*
 * Turns a delimited string into a list of cleaned entries: Split drops empty pieces, then each
 * piece is trimmed and has every newline and tab removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObviNo.Connectors45.BigCommerce
{
    class Helper 
    {
        public static List<string> SplitStripAndTrimString(string value, char delim = ',')
        {
            List<string> strings = new List<string>();
            // RemoveEmptyEntries only drops pieces that are empty before trimming, so "a, ,b"
            // keeps the " " piece, which comes back as an empty string.
            string[] values = value.Split(new char[] { delim }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in values)
            {
               strings.Add(Helper.Strip(s.Trim()));
            }
            return strings;
        }

        public static string Strip( string value )
        {
            char[] charactersToRemove = new char[] { '\n', '\t' };
            foreach (char c in charactersToRemove)
            {
                while (value.Contains(c)){
                    value = value.Remove(value.IndexOf(c), 1);
                }
            }
            return value;
        }
    }
}
