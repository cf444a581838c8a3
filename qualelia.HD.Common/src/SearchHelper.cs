/*
 * Matches a whole string against a wildcard pattern by recursion, where '*' stands for any run of
 * characters, including none, and '?' stands for exactly one. Other pattern characters must equal
 * the subject character after Char.ToUpper, so letters in the pattern must be upper case. For
 * example, "A?C" matches "abc", but "a?c" does not.
 */
using System;


namespace qualelia.HD.Common
{
    public class SearchHelper
    {
        public static bool MatchString(string pattern, string s)
        {
            return DoMatch(pattern, 0, s, 0);
        }

        public static bool MatchString(string pattern, string s, int startIndex)
        {
            // Matching starts at startIndex and must still reach the end of s. Characters before
            // startIndex are ignored.
            return DoMatch(pattern, 0, s, startIndex);
        }

        private static bool DoMatch(string pattern, int patternIndex, string s, int sIndex)
        {
            // Once s is used up, only trailing '*'s may remain in the pattern, so "AB*" matches
            // "ab" but "AB?" does not.
            if (sIndex == s.Length)
            {
                if (patternIndex == pattern.Length)
                {
                    return true;
                }
                else
                {
                    //we still have something from the pattern left
                    //check if all left parts are "*"s
                    return CheckAllAsterisks(pattern, patternIndex);
                }
            }
            else
            {
                //sIndex != s.Length
                if (patternIndex == pattern.Length)
                {
                    return false;
                }
                else
                {
                    //patternIndex < pattern.Length
                    //both still have characters, do magic here
                    bool match;
                    switch (pattern[patternIndex])
                    {
                        case '*':
                            // A trailing '*' matches the rest of s.
                            if (patternIndex == pattern.Length - 1)
                            {
                                return true;
                            }
                            // First lets '*' match nothing, then lets it consume one more
                            // character while staying at the same pattern position.
                            match = DoMatch(pattern, patternIndex + 1, s, sIndex) ||
                                    DoMatch(pattern, patternIndex, s, sIndex + 1);
                            return match;
                        case '?':
                            return DoMatch(pattern, patternIndex + 1, s, sIndex + 1);
                        default:
                            // Char.ToUpper uses the current culture.
                            if (pattern[patternIndex] == Char.ToUpper(s[sIndex]))
                                return DoMatch(pattern, patternIndex + 1, s, sIndex + 1);
                            else
                                return false;
                    }
                }
            }
        }
        
        private static bool CheckAllAsterisks(string s, int index)
        {
            for (int i = index; i < s.Length; i++)
                if (s[i] != '*')
                    return false;
            return true;
        }
    }
}
