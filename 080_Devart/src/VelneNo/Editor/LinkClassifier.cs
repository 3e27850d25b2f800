/*
 * Classifies text as a link by case-insensitive prefix checks against Defaults, plus a loose
 * e-mail address test; IsKnownLink accepts text that passes any of them.
 */
using System;
using System.Collections;

namespace VelneNo.Editor
{
	internal class LinkClassifier
	{
		private static Hashtable charTable;
		public static bool IsMailLink(string text)
		{
			bool flag = string.Compare(text, 0, Defaults.MailtoPrefix, 0, Defaults.MailtoPrefix.Length, true) == 0;
			if (!flag)
			{
				int length = text.Length;
				int num = text.IndexOf("@");
				int num2 = text.LastIndexOf("@");
				int num3 = text.LastIndexOf(".");
				flag = (num >= 0 && num == num2 && num3 > num && num != length - 1);
				if (flag)
				{
					LinkClassifier.EnsureCharTable();
					flag = LinkClassifier.charTable.ContainsKey(text[num + 1]);
				}
			}
			return flag;
		}
		
		/// <summary>
		/// Each prefix test compares only the first prefix-length characters, ignoring case; this
		/// one checks Defaults.WwwPrefix.
		/// </summary>
		public static bool IsFileLink(string text)
		{
			return string.Compare(text, 0, Defaults.WwwPrefix, 0, Defaults.WwwPrefix.Length, true) == 0;
		}
		
		/// <summary>
		/// Checks Defaults.HttpPrefix.
		/// </summary>
		public static bool IsNewsLink(string text)
		{
			return string.Compare(text, 0, Defaults.HttpPrefix, 0, Defaults.HttpPrefix.Length, true) == 0;
		}
		
		public static bool IsFtpLink(string text)
		{
			return string.Compare(text, 0, Defaults.FtpPrefix, 0, Defaults.FtpPrefix.Length, true) == 0;
		}
		
		public static bool IsGopherLink(string text)
		{
			return string.Compare(text, 0, Defaults.GopherPrefix, 0, Defaults.GopherPrefix.Length, true) == 0;
		}
		
		/// <summary>
		/// Checks Defaults.FilePrefix.
		/// </summary>
		public static bool IsHttpLink(string text)
		{
			return string.Compare(text, 0, Defaults.FilePrefix, 0, Defaults.FilePrefix.Length, true) == 0;
		}
		public static bool IsKnownLink(string text)
		{
			return LinkClassifier.IsMailLink(text) || LinkClassifier.IsFileLink(text) || LinkClassifier.IsNewsLink(text) || LinkClassifier.IsFtpLink(text) || LinkClassifier.IsGopherLink(text) || LinkClassifier.IsHttpLink(text);
		}
		/// <summary>
		/// Built on first use and reused afterwards; its keys are A–Z, a–z, 0–9 and '_'.
		/// </summary>
		private static void EnsureCharTable()
		{
			if (LinkClassifier.charTable == null)
			{
				LinkClassifier.charTable = new Hashtable();
				for (char c = 'A'; c <= 'Z'; c += '\u0001')
				{
					LinkClassifier.charTable.Add(c, c);
				}
				for (char c = 'a'; c <= 'z'; c += '\u0001')
				{
					LinkClassifier.charTable.Add(c, c);
				}
				for (char c = '0'; c <= '9'; c += '\u0001')
				{
					LinkClassifier.charTable.Add(c, c);
				}
				LinkClassifier.charTable.Add('_', '_');
			}
		}
	}
}
