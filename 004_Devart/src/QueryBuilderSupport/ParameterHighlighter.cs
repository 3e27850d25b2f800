/*
 * Finds markers made of a dollar sign, a run of non-dollar characters and a closing dollar sign,
 * and reports each as a start index and a length. FindParameters collects every match in the text,
 * and FindParameter returns the first match at or after a start index.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Wintellect.PowerCollections;

namespace QueryBuilderSupport
{
    internal static class ParameterHighlighter
    {
        internal static List<Pair<int, int>> FindParameters(string text)
        {
            // Matches don't overlap: in "$a$b$" only "$a$" at (0, 3) is found, because scanning
            // resumes after the closing dollar. "$$" counts as an empty marker.
            Regex regex = new Regex("\\$[^\\$]*\\$");
            MatchCollection matchCollection = regex.Matches(text);
            List<Pair<int, int>> pairList = (List<Pair<int, int>>)null;
            Pair<int, int> pair = new Pair<int, int>();
            // With no markers the method returns null rather than an empty list, so callers must
            // check for null.
            if (matchCollection.Count != 0)
            {
                pairList = new List<Pair<int, int>>(matchCollection.Count);
                foreach (Match match in matchCollection)
                {
                    pair.First = match.Index;
                    pair.Second = match.Length;
                    pairList.Add(pair);
                }
            }
            return pairList;
        }

        internal static Pair<int, int> FindParameter(string text, int startIndex, bool cultureInvariant)
        {
            Regex regex = new Regex("\\$[^\\$]*\\$", cultureInvariant ? RegexOptions.CultureInvariant : RegexOptions.None);
            Match match = regex.Match(text, startIndex);
            // Example: "a $x$ b" searched from 0 gives (2, 3). Without a match the method returns
            // a default-constructed pair.
            return !match.Success ? new Pair<int, int>() : new Pair<int, int>(match.Index, match.Length);
        }
    }
}
