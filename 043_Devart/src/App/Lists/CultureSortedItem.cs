/*
 * A list box item that computes an invariant-culture sort key from its text once, when it is
 * built, and returns it through GetSortKey.
 */
using Devart.Shell.Controls;
using DevExpress.XtraEditors.Controls;
using System.Globalization;

namespace App.Lists
{
	class CultureSortedItem : ImageListBoxItem
	{
		public CultureSortedItem(string str, int imageIndex, object userData)
			:base(str, imageIndex, userData)
		{
			// Using the invariant culture keeps the key the same whatever the current culture is.
			sortKey = CultureInfo.InvariantCulture.CompareInfo.GetSortKey(str);
		}

		private SortKey sortKey;

		public SortKey GetSortKey()
		{
			return sortKey;
		}
	}
}
