/*
 * Holds help keywords, sub-contexts and a priority, and tracks whether any of them changed. The
 * lazily created collections and the Priority setter set IsDirty. Update raises Updated and then
 * clears the flag.
 */
using System;
using System.Collections.Generic;

namespace Devart.Shell
{
	internal class HelpContext : IHelpContext
	{
		public HelpContext()
		{
		}
		
		private List<HelpKeyword> keywords;

		public IList<HelpKeyword> Keywords
		{
			get 
			{ 
				if (keywords == null)
					keywords = new KeywordCollection(this);
				return keywords;
			}
		}

		private List<IHelpContext> subcontexts;
		public bool HasSubContexts
		{
			// Reads the field directly, so asking does not create the collection.
			get { return subcontexts != null && subcontexts.Count > 0; }
		}

		public IList<IHelpContext> SubContexts
		{
			get 
			{ 
				if (subcontexts == null)
					subcontexts = new SubContextCollection(this);
				return subcontexts;
			}
		}

		private bool isDirty;
		public bool IsDirty
		{
			get { return isDirty; }
			set { isDirty = value; }
		}

		private HelpContextPriority priority;
		public HelpContextPriority Priority
		{
			get { return priority; }
			set 
			{
				// Assigning the current value leaves the dirty flag alone.
				if (priority != value)
				{
					priority = value;
					isDirty = true;
				}
			}
		}

		public void Update()
		{
			if (Updated != null)
				Updated(this, EventArgs.Empty);
			// Cleared only after the handlers run, so they still see IsDirty as true; if a handler
			// throws, the flag stays set.
			IsDirty = false;
		}

        public event EventHandler Updated;
    }
}
