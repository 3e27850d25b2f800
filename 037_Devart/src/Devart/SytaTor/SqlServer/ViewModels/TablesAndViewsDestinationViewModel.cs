/*
 * Row model for a destination list of tables and views. It pairs an image with the display name,
 * carries an optional row count and a checked flag, and precomputes a culture-invariant sort key
 * from Name.
 */
using System.Globalization;
using System.ComponentModel;

using DevExpress.XtraEditors.Repository;
using Devart.Shell;
using Devart.SytaTor.UI;

#pragma warning disable 1591

namespace Devart.SytaTor.SqlServer.ViewModels
{
    public class TablesAndViewsDestinationViewModel
    {
        public TablesAndViewsDestinationViewModel(string displayName, string name, long? rowCount, int imageId, object value)
        {
            RowCount = rowCount;
			DisplayName = new ImagedValue(imageId, displayName);
			Value = value;
			Name = name;
			// The key is computed once in the constructor from the Name passed in.
			key = CultureInfo.InvariantCulture.CompareInfo.GetSortKey(Name);
        }

        public bool Checked { get; set; }

        public virtual ImagedValue DisplayName { get; protected set; }

        public long? RowCount { get; private set; }

        [Browsable(false)]
        public virtual string Name { get; private set; }

        [Browsable(false)]
        public virtual object Value { get; set; }

		private readonly SortKey key;

		[Browsable(false)]
		public SortKey Key { get { return this.key; } }
    }
}
