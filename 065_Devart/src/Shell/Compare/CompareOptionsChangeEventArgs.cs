using System;
using System.Collections.Generic;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Arguments for compare options change event.
	/// </summary>
	public class CompareOptionsChangeEventArgs : EventArgs
	{
		private readonly object[] FCategories;

		/// <summary>
		/// Initializes new instance of <see cref="CompareOptionsChangeEventArgs"/> class.
		/// </summary>
		/// <param name="categories">List of changed categories.</param>
		public CompareOptionsChangeEventArgs(object[] categories)
		{
			// Null is allowed and means no category changed.
			FCategories = categories;
		}

		/// <summary>
		/// Returns True if specified category is changed in this event.
		/// </summary>
		/// <param name="category">Category to check.</param>
		public bool IsCategoryChanged(object category)
		{
			// Matches by Equals on each element, so categories are usually shared object instances
			// such as CommonCategory.
			return FCategories != null && Array.IndexOf(FCategories, category) >= 0;
		}
	}
}
