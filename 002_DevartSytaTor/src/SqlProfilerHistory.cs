namespace Devart.SytaTor
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Devart.Shell;

	/// <summary>
	/// Stores history of profiling results.
	/// </summary>
	public class SqlProfilerHistory : IEnumerable<ProfilerHistoryElement>
    {
		/// <summary>
		/// Gets or sets the options service.
		/// </summary>
		/// <value>The options service.</value>
		internal IOptionService Options { get; set; }

		/// <summary>
		/// Gets or sets the option group id.
		/// </summary>
		/// <value>The id of the option group.</value>
		internal string OptionGroupId { get; set; }

		/// <summary>
		/// Gets the number of elements currently stored in the history.
		/// </summary>
		/// <value>Current number of elements.</value>
		public int Count
	    {
		    get { return this.list.Count; }
	    }

		/// <summary>
		/// Provides an indexer to access the history elements.
		/// </summary>
		/// <value>A history element.</value>
		public ProfilerHistoryElement this[int index]
	    {
		    get { return this.list[index]; }
	    }

		internal event EventHandler ElementAdded;

        internal event EventHandler<HistoryElementRemovedEventArgs> ElementRemoved;

        internal event EventHandler ListCleared;

		private List<ProfilerHistoryElement> list = new List<ProfilerHistoryElement>();

        /// <summary>
        /// Adds the specified result.
        /// </summary>
        /// <param name="result">Element to add.</param>
        public void Add(ProfilerHistoryElement result)
        {
            this.list.Add(result);
            // ElementAdded fires before trimming, so listeners see the new element while the list
            // may still exceed the limit for a moment.
            this.OnAdded();

            ClearToLimits();
        }

		/// <summary>
		/// Replaces the specified element.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <param name="newElement">The new element.</param>
		public void Replace(ProfilerHistoryElement element, ProfilerHistoryElement newElement)
		{
			int index = this.list.IndexOf(element);
			if (index >= 0)
			{
				// Replacing raises no event, so listeners keep showing the old element; a missing
				// element is ignored.
				this.list[index] = newElement;
			}
		}

        /// <summary>
        /// Adds the range.
        /// </summary>
        /// <param name="range">The range.</param>
        public void AddRange(IEnumerable<ProfilerHistoryElement> range)
        {
            // Each item goes through Add, so trimming and events happen per item and a long range
            // keeps only the last items that fit the limit.
            foreach (ProfilerHistoryElement item in range)
            {
                this.Add(item);
            }
        }

		/// <summary>
		/// Clears this instance.
		/// </summary>
		public void Clear()
        {
            this.list.Clear();
            OnListCleared();
        }

		/// <summary>
		/// Removes the specified element.
		/// </summary>
		/// <param name="item">The element to remove.</param>
		public void Remove(ProfilerHistoryElement item)
        {
            int index = this.list.IndexOf(item);
            if (index >= 0)
            {
                this.RemoveAt(index);
            }
        }

		/// <summary>
		/// Removes the element at the specified index.
		/// </summary>
		/// <param name="index">The index of element to remove.</param>
		public void RemoveAt(int index)
        {
            // The event fires after removal, so listeners already see the shortened list.
            this.list.RemoveAt(index);
            this.OnRemoved(index);
        }

        /// <summary>
        /// Called when element added.
        /// </summary>
        protected void OnAdded()
        {
            if (ElementAdded != null)
            {
                ElementAdded(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when element removed.
        /// </summary>
        /// <param name="index">The index of the removed element.</param>
        protected void OnRemoved(int index)
        {
            if (ElementRemoved != null)
            {
                ElementRemoved(this, new HistoryElementRemovedEventArgs(index));
            }
        }

        /// <summary>
        /// Called when the list is cleared.
        /// </summary>
        protected void OnListCleared()
        {
            if (ListCleared != null)
            {
                ListCleared(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clears the list in conforming with the size limitation specified in the options.
        /// </summary>
        private void ClearToLimits()
        {
			// The option is read on every add, so a change in settings takes effect on the next
			// added result.
			int maxSize = (int)this.Options.GetValue(this.OptionGroupId, "MaxProfilerHistorySize");
			// A zero or negative limit is replaced by the default and written back, so the history
			// never trims itself to empty.
			if (maxSize < 1)
			{
				maxSize = (int)this.Options.GetDefaultValue(this.OptionGroupId, "MaxProfilerHistorySize");
				this.Options.SetValue(
					this.OptionGroupId,
					"MaxProfilerHistorySize",
					maxSize);
			}

            // Only the surplus is removed, oldest first from index 0; with a limit of 10 and 12
            // elements, two removals raise two ElementRemoved events, each with index 0.
            int toRemove = list.Count - maxSize;
            if (toRemove > 0)
            {
                for (int i = 0; i < toRemove; i++)
                {
                    this.RemoveAt(0);
                }
            }
        }

		#region IEnumerable<ProfilerHistoryElement>

		/// <summary>
		/// Returns an enumerator that iterates through the results stored in the history. 
		/// </summary>
		/// <returns>An enumerator instance.</returns>
		public IEnumerator<ProfilerHistoryElement> GetEnumerator()
		{
			return this.list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.list.GetEnumerator();
		}

		#endregion
	}
}
