/*
 * Plain data holders describe a document factory: its names, factory and module ids, the factory
 * instance, an ArrayList of extensions with priorities, and an ArrayList of dialog filters kept in
 * display-position order. FactoryComparer orders FactoryIdWithPriority entries by ascending
 * Priority for non-generic sorting.
 */
using System;
using System.Collections;

namespace Devart.Shell
{
	internal sealed class FactoryExtension
	{
		public string Extension;
		public int Priority;

		public FactoryExtension(string extension, int priority)
		{
			Extension = extension;
			Priority = priority;
		}
	}

	internal sealed class DialogFilter
	{
		public string Filter;
		public int DisplayPosition;
		public FilterUsages Usage;

		public DialogFilter(string filter, int position, FilterUsages usage)
		{
			Filter = filter;
			DisplayPosition = position;
			Usage = usage;
		}
	}

	internal sealed class DocumentFactoryInfo
	{
		public string Name;
		public string LocalizedName;
		public Guid FactoryId;
		public Guid ModuleId;
		public IDocumentFactory Factory;
		public ArrayList Extensions;
		public ArrayList Filters;

		public DocumentFactoryInfo(string name, string localizedName, Guid factoryId, Guid moduleId)
		{
			Name = name;
			LocalizedName = localizedName;
			FactoryId = factoryId;
			ModuleId = moduleId;
			Extensions = new ArrayList();
			Filters = new ArrayList();
		}

		public void AddExtension(string extension, int priority)
		{
			Extensions.Add(new FactoryExtension(extension, priority));
		}

		public void AddFilter(string filter, int displayPosition, FilterUsages usage)
		{
			DialogFilter df = new DialogFilter(filter, displayPosition, usage);
			int i = 0;
			// The scan stops at the first filter whose DisplayPosition is greater than the new
			// one, so Filters stays in ascending order and a new filter with an equal position
			// goes after the existing ones; e.g. positions 10, 20, 20, 30 plus a new 20 inserts at
			// index 3.
			while (i < Filters.Count && df.DisplayPosition >= ((DialogFilter)Filters[i]).DisplayPosition)
				++i;
			Filters.Insert(i, df);
		}
	}

	internal sealed class FactoryIdWithPriority
	{
		public Guid FactoryId;
		public int Priority;

		public FactoryIdWithPriority(Guid factoryId, int priority)
		{
			FactoryId = factoryId;
			Priority = priority;
		}
	}

	internal sealed class FactoryComparer : IComparer
	{
		#region IComparer Members

		public int Compare(object x, object y)
		{
			FactoryIdWithPriority df1 = x as FactoryIdWithPriority;
			FactoryIdWithPriority df2 = y as FactoryIdWithPriority;
			// Lower Priority sorts first; equal priorities return 0, so their relative order is
			// left to the sort that uses this comparer.
			if (df1.Priority < df2.Priority)
				return -1;
			else if (df1.Priority > df2.Priority)
				return +1;
			return 0;			
		}
		#endregion
	}
}
