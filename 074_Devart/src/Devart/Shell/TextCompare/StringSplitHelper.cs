/*
 * Splits text into lines on CRLF, CR or LF and caches each result against the string instance
 * through a weak reference. A later call with the same object reuses the cached array, since
 * matching is by reference, not content. All cache access goes through one lock, and dead entries
 * are pruned on every lookup and after garbage collections.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.Common;
using System.Threading;

namespace Devart.Shell.TextCompare
{
	public static class StringSplitHelper
	{
		private static readonly string[] seps = new string[] { "\r\n", "\r", "\n" };
		private static object lockObject = new object();
		static List<KeyValuePair<WeakReference, string[]>> cachedResults = new List<KeyValuePair<WeakReference, string[]>>();

		[MethodImpl(MethodImplOptions.NoInlining)]
		static StringSplitHelper()
		{
			GCNotifier.GarbageCollected += HandleGarbageCollected;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string[] GetLines(string s)
		{
			if (s == null)
				return null;

			lock (lockObject)
			{
				int index = 0;
				string[] result = null;
				while (index < cachedResults.Count)
				{
					KeyValuePair<WeakReference, string[]> kv = cachedResults[index];
					if (kv.Key.IsAlive)
					{
						if (kv.Key.Target == (object)s)
							result = kv.Value;

						index++;
					}
					else
						cachedResults.RemoveAt(index);
				}

				if (result == null)
				{
					// CRLF is listed first so it counts as one break; e.g. "a\r\nb\n" yields a, b
					// and an empty last element, which becomes "\0".
					result = s.Split(seps, StringSplitOptions.None);
					int lastIndex = result.Length - 1;
					if (String.IsNullOrEmpty(result[lastIndex]))
						result[lastIndex] = "\0"; // lines collection never contains empty strings. char '\0' won't be rendered

					cachedResults.Add(new KeyValuePair<WeakReference, string[]>(new WeakReference(s), result));
				}

				// The cached array is returned directly, so every caller with that string shares
				// it.
				return result;
			}
		}

		/// <summary>
		/// Occurs when garbage was collected.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void HandleGarbageCollected(object sender, EventArgs e)
		{
			// TryEnter skips pruning rather than blocking while a lookup holds the lock.
			if (Monitor.TryEnter(lockObject))
			{
				try
				{
					int index = 0;
					while (index < cachedResults.Count)
					{
						KeyValuePair<WeakReference, string[]> kv = cachedResults[index];
						if (kv.Key.IsAlive)
							index++;
						else
							cachedResults.RemoveAt(index);
					}
				}
				finally
				{
					Monitor.Exit(lockObject);
				}
			}
		}
	}
}
