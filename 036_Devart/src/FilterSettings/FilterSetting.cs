/*
 * Holds a filter string, a count and a FilterUsages value. All three are set once by the
 * constructor through private setters, so an instance cannot change after it is built.
 */
namespace FilterSettings
{
	using System;
	using Devart.Shell;
	internal sealed class FilterSetting
	{
		private String filter;
		private Int32 count;
		private FilterUsages usage;

		public FilterSetting(String filter, Int32 count, FilterUsages usage)
		{
			this.Filter = filter;
			// The count is stored as given, with no range check, so zero and negative values are
			// kept.
			this.SetCount(count);
			this.Usage = usage;
		}

		public String Filter
		{
			get { return this.filter; }
			private set { this.filter = value; }
		}

		public Int32 GetCount()
		{
			return this.count;
		}

		private void SetCount(Int32 value)
		{
			this.count = value;
		}

		public Devart.Shell.FilterUsages Usage
		{
			get { return this.usage; }
			private set { this.usage = value; }
		}
	}
}
