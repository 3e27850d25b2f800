/*
 * Keeps an ordered history of profiler elements and raises events when elements are added, removed
 * or the list is cleared. After each add, the oldest entries are trimmed so the count stays within
 * a size limit read from the option service. Options and OptionGroupId must be set before the
 * first Add.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor
{
	public class SqlProfilerHistory : IEnumerable<ProfilerHistoryElement>
	{
		private List<ProfilerHistoryElement> results = new List<ProfilerHistoryElement>();

		private IOptionService _options;
		
		private string _optionGroupId;

		internal IOptionService Options
		{
			get { return _options; }
			set { _options = value; }
		}

		internal string OptionGroupId
		{
			get { return _optionGroupId; }
			set { _optionGroupId = value; }
		}

		public int Count
		{
			get { return results.Count; }
		}

		public ProfilerHistoryElement this[int index]
		{
			get { return results[index]; }
		}

		internal event EventHandler Added;
		
		internal event EventHandler<ProfilerHistoryRemovedEventArgs> Removed;
		
		internal event EventHandler ListCleared;

		public void Add(ProfilerHistoryElement result)
		{
			results.Add(result);
			OnAdded();
			// Added fires before trimming, so its handlers can see one element more than the limit
			// allows.
			CheckLimitations();
		}

		public void Replace(ProfilerHistoryElement element, ProfilerHistoryElement newElement)
		{
			int index = results.IndexOf(element);
			if (index >= 0)
			{
				// Replace raises no event, and an element that is not in the list is ignored.
				results[index] = newElement;
			}
		}

		public void AddRange(IEnumerable<ProfilerHistoryElement> range)
		{
			// Each element goes through Add, so each one raises Added and runs the limit check.
			foreach (ProfilerHistoryElement element in range)
			{
				Add(element);
			}
		}

		public void Clear()
		{
			results.Clear();
			// Only ListCleared fires here, not one Removed event for each element.
			OnListCleared();
		}

		public void Remove(ProfilerHistoryElement item)
		{
			int index = results.IndexOf(item);
			if (index >= 0)
			{
				RemoveAt(index);
			}
		}

		public void RemoveAt(int index)
		{
			results.RemoveAt(index);
			OnRemoved(index);
		}
		
		protected void OnAdded()
		{
			if (Added != null)
				Added(this, EventArgs.Empty);
		}

		protected void OnRemoved(int index)
		{
			if (Removed != null)
				Removed(this, new ProfilerHistoryRemovedEventArgs(index));
		}
		
		protected void OnListCleared()
		{
			if (ListCleared != null)
				ListCleared(this, EventArgs.Empty);
		}
		
		private void CheckLimitations()
		{
			int maxLogSize = (int)Options.GetValue(OptionGroupId, "MaxProfilerHistorySize");
			// A stored limit below 1 is replaced by the option's default, and that default is
			// written back.
			if (maxLogSize < 1)
			{
				maxLogSize = (int)Options.GetDefaultValue(OptionGroupId, "MaxProfilerHistorySize");
				Options.SetValue(OptionGroupId, "MaxProfilerHistorySize", maxLogSize);
			}
			// For example, a limit of 100 and a count of 103 give 3 removals at index 0, which
			// drops the three oldest entries.
			int elementsMustBeRemoved = results.Count - maxLogSize;
			if (elementsMustBeRemoved > 0)
			{
				for (int i = 0; i < elementsMustBeRemoved; i++)
				{
					RemoveAt(0);
				}
			}
		}

		public IEnumerator<ProfilerHistoryElement> GetEnumerator()
		{
			return results.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return results.GetEnumerator();
		}
	}
}
