namespace Devart.SytaTor.QueryBuilder
{
	using System;
	using System.Collections.Generic;
	using System.Text.RegularExpressions;

	using Wintellect.PowerCollections;

	internal static class OperandEditorHelper
	{
		/// <summary>
		/// Returns null rather than an empty list when no $...$ placeholder exists. Each pair is
		/// (index, length), including both dollar signs.
		/// </summary>
		internal static List<Pair<int, int>> FindAllExpressions(string text)
		{
			Regex re = new Regex("\\$[^\\$]*\\$");	// matching "$.*?$"
			MatchCollection matches = re.Matches(text);
			List<Pair<int, int>> result = null;
			if (matches.Count != 0)
			{
				result = new List<Pair<int, int>>(matches.Count);
				foreach (Match match in matches)
				{
					Pair<int, int> expression = new Pair<int, int>();
					expression.First = match.Index;
					expression.Second = match.Length;
					result.Add(expression);
				}
			}
			return result;
		}

		/// <summary>
		/// Parse the text to retrieve the indices of expression closest to the given index
        /// searching backward or forward.
		/// </summary>
		/// <param name="text">The string in which to search.</param>
		/// <param name="index">The starting point of search.</param>
		/// <param name="backward">If false, select the expression index which points to the start of an expression;
		/// otherwise, select the expression index which points to the end of an expression.</param>
		internal static Pair<int, int> FindExpression(string text, int index, bool backward)
		{
			// RightToLeft searches backward from index, finding the match ending at or before it.
			// A failed match returns the default pair (0,0).
			Regex re = new Regex(@"\$[^\$]*\$", backward ? RegexOptions.RightToLeft : RegexOptions.None);	// matching "$.*?$"
			Match match = re.Match(text, index);

			if (!match.Success)
				return new Pair<int, int>();

			return new Pair<int, int>(match.Index, match.Length);
		}
	}
}
