/*
 * Caches line splits of strings by instance, so repeated calls with the same string object return
 * the same array without splitting again. Entries hold weak references, so a cached string can
 * still be collected. Dead entries are dropped while searching and by Cleaner_Elapsed, both under
 * syncLock.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// Provides methods to use pre-cahced split results of string.
	/// </summary>
	public static class StringSplitHelper
	{
		private static object syncLock = new object();
		private static List<KeyValuePair<WeakReference, string[]>> cahce = new List<KeyValuePair<WeakReference, string[]>>();
		private static readonly string[] newLines = new string[] { "\r\n", "\r", "\n" };

		/// <summary>
		/// Splits a string by line breaks; an empty last line is replaced with '\0'.
		/// </summary>
		public static string[] GetLines(string s)
		{
			if (s == null)
				return null;
			lock (syncLock)
			{
				int i = 0;
				string[] result = null;
				while (i < cahce.Count)
				{
					KeyValuePair<WeakReference, string[]> item = cahce[i];
					if (item.Key.IsAlive)
					{
						// Matching is by reference, so an equal string held in another instance is
						// split and cached separately. The returned array is shared by all callers
						// passing that instance.
						if (item.Key.Target == (object)s)
							result = item.Value;
						i++;
					}
					else
					{
						cahce.RemoveAt(i);
					}
				}
				if (result == null)
				{
					// The two-character break is listed first so a CRLF pair counts as one break.
					// Splitting a, CRLF, b, LF gives a, b and an empty last line, which becomes
					// "\0"; an empty string gives just "\0".
					result = s.Split(newLines, StringSplitOptions.None);
					int lastIndex = result.Length - 1;
					if (String.IsNullOrEmpty(result[lastIndex]))
						result[lastIndex] = "\0";
					cahce.Add(new KeyValuePair<WeakReference, string[]>(new WeakReference(s), result));
				}
				return result;
			}
		}

		static void Cleaner_Elapsed(object sender, EventArgs e)
		{
			// TryEnter skips the purge instead of waiting when GetLines holds the lock.
			if (Monitor.TryEnter(syncLock))
			{
				try
				{
					int i = 0;
					while (i < cahce.Count)
					{
						if (cahce[i].Key.IsAlive)
						{
							i++;
						}
						else
						{
							cahce.RemoveAt(i);
						}
					}
				}
				finally
				{
					Monitor.Exit(syncLock);
				}
			}
		}
	}
}
