/*
 * Helpers for reading parser callback arguments and for stripping SQL quote characters from
 * tokens.
 */
using System;
using System.Collections.Generic;

using Devart.Common;

namespace Devart.Data.Internal.Parser
{
	internal class ParserHelper
	{
		/// <summary>
		/// A null array or an out-of-range index yields default(T) instead of throwing; an element
		/// that is present is cast directly to T.
		/// </summary>
		public static T GetArgument<T>(object[] args, int index)
		{
			if (args == null || args.Length <= index)
				return default(T);
			return (T)args[index];
		}

		/// <summary>
		/// Single and double quotes also collapse doubled inner quotes, so 'it''s' becomes it's;
		/// backticks are only stripped. If the two ends don't match, s is returned unchanged.
		/// </summary>
		public static string Unquote(string s)
		{
			if (s == null || s.Length < 2)
				return s;

			int lastChar = s.Length - 1;
			if (s[0] == '\'' && s[lastChar] == '\'')
			{
				s = s.Remove(lastChar, 1);
				s = s.Remove(0, 1);
				s = s.Replace("''", "'");
				return s;
			}
			else if (s[0] == '\"' && s[lastChar] == '\"')
			{
				s = s.Remove(lastChar, 1);
				s = s.Remove(0, 1);
				s = s.Replace("\"\"", "\"");
				return s;
			}
			else if (s[0] == '`' && s[lastChar] == '`')
			{
				s = s.Remove(lastChar, 1);
				s = s.Remove(0, 1);
				return s;
			}

			return s;
		}

		public static bool IsQuoted(string s)
		{
			if (s == null)
				return false;

			int length = s.Length;
			// Needs more than two characters, so a bare '' counts as unquoted here.
			if (length > 2)
				if (s[0] == '\'' && s[length - 1] == '\'' || s[0] == '\"' && s[length - 1] == '\"' || s[0] == '`' && s[length - 1] == '`')
					return true;

			return false;
		}

	}
}
