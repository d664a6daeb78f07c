/*
 * Splits a word into syllable-like parts for hyphenation. Each letter is classed as a vowel (g), a
 * consonant (s) or one of й, ь, ъ (x), and the rules are matched against this class pattern. Each
 * match inserts a split marker at the same index in both the pattern and the word, and the word is
 * finally cut at the markers.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace garlenia.Tools
{
    /// <summary>
    /// position is where the split goes, counted from the start of a match: xgg with 1 splits right
    /// after the x.
    /// </summary>
    public class HyphenPair
    {
        public string pattern;
        public int position;
        public HyphenPair(string pattern, int position)
        {
            this.pattern = pattern;
            this.position = position;
        }
    }

    public static class Hyphenator
    {
        static readonly HashSet<char> xChars = new HashSet<char>("йьъ");
        static readonly HashSet<char> gChars = new HashSet<char>("аеёиоуыэюяaeiouy");
        static readonly HashSet<char> sChars = new HashSet<char>("бвгджзклмнпрстфхцчшщbcdfghjklmnpqrstvwxz");
        
        /// <summary>
        /// Order matters: a marker inserted by an earlier rule sits inside the pattern and stops
        /// later rules from matching across it.
        /// </summary>
        public static readonly HyphenPair[] rules = new HyphenPair[]
        {
            new HyphenPair("xgg", 1), 
            new HyphenPair("xgs", 1), 
            new HyphenPair("xsg", 1), 
            new HyphenPair("xss", 1), 
            new HyphenPair("gssssg", 3),
            new HyphenPair("gsssg", 3),
            new HyphenPair("gsssg", 2),
            new HyphenPair("sgsg", 2),
            new HyphenPair("gssg", 2),
            new HyphenPair("sggg", 2),
            new HyphenPair("sggs", 2),
        };
        /// <summary>
        /// Inserted as the split marker, so an underscore already in the word also splits it there.
        /// </summary>
        static char replacement = '_';

        public static string[] hyphenateWord(string text)
        {
            var pattern = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (xChars.Contains(c))
                {
                    pattern.Append("x");
                }
                else if (gChars.Contains(c))
                {
                    pattern.Append("g");
                }
                else if (sChars.Contains(c))
                {
                    pattern.Append("s");
                }
                else
                {
                    // Characters outside the three sets, such as capitals, digits and punctuation,
                    // are copied unchanged and so match no rule letter.
                    pattern.Append(c);
                }
            }

            var patternStr = pattern.ToString();
            for (int i = 0; i < rules.Length; i++)
            {
                var rule = rules[i];
                var foundIndex = patternStr.IndexOf(rule.pattern);
                // Each search restarts from the beginning, and the marker breaks the match just
                // found, so the next hit is another occurrence. Example: мама gives sgsg, which
                // matches at 0; the marker goes in at 2, and the result is ма and ма.
                while (foundIndex != -1)
                {
                    var newValueInserted = foundIndex + rule.position;
                    patternStr = patternStr.Substring(0, newValueInserted) + replacement + patternStr.Substring(newValueInserted);
                    text = text.Substring(0, newValueInserted) + replacement + text.Substring(newValueInserted);
                    foundIndex = patternStr.IndexOf(rule.pattern);
                }
            }

            var result = text.Split(replacement);
            return result;
        }
    }
}
