using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using App.Caching;

namespace App.Caching
{
	/// <summary>
	/// Represents collection of cache entries.
	/// </summary>
	[DefaultMember("Item")]
	internal class SizeLimitedEntryList : CollectionBase
    {
        /// <summary>
        /// Gets entry at specified index.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CacheEntry EntryAt(int index)
        {
            return List[index] as CacheEntry;
        }

        /// <summary>
        /// Gets index of entry in collection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int IndexOfEntry(CacheEntry value)
        {
            return List.IndexOf(value);
        }

        /// <summary>
        /// Copies entries from collection to specified list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CopyEntriesTo(SizeLimitedEntryList list)
        {
            foreach (object row in List)
                list.AddEntry(row as CacheEntry);
        }

        /// <summary>
        /// Add entry to the collection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddEntry(CacheEntry row)
        {
            List.Add(row);
        }

        /// <summary>
        /// Inserts entry at the start of the collection, removing entries from the end
        /// so that the total text length stays below 512 KB.
        /// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddWithinSizeLimit(CacheEntry row)
		{
			// Total text length of the entries already held, measured with the same call used for
			// the new entry.
			int rowLength = 0;
			
			foreach(CacheEntry r in this)
				rowLength += r.nH8mIA6eQH().Length;
			
			int newRowLength = row.nH8mIA6eQH().Length;
			// An entry of 512 KB or more can never fit beside others, so the list is emptied and
			// it is kept alone, even though it exceeds the limit itself.
			if (newRowLength >= 512 * 1024)
			{
				List.Clear();
				rowLength = newRowLength;
			}
			else
			{
				// Oldest entries sit at the end, so they are dropped first; e.g. 500 KB held plus
				// a 20 KB entry removes tail entries until the sum is below 524288.
				while (newRowLength + rowLength >= 512 * 1024)
					{
						int i = List.Count - 1;
						rowLength -= EntryAt(i).nH8mIA6eQH().Length;
						List.RemoveAt(i);
					}
				rowLength += newRowLength;
			}
			
			// Newest entry always goes to index 0, keeping the list most-recent-first.
			List.Insert(0, row);
		}
    }
}
