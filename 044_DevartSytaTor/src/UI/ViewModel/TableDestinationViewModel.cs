/*
 * Row model for a list of destination tables. It pairs an imaged display name with a checked flag
 * and an underlying value. It computes a culture-invariant sort key from Name once, in the
 * constructor, so rows can be ordered without comparing the strings again.
 */
using System.ComponentModel;
using System.Globalization;

namespace Devart.SytaTor.UI.ViewModel
{
	public class TableDestinationViewModel
	{
		private SortKey key;

		public TableDestinationViewModel(string displayName, string name, int imageId, object value)
		{
			DisplayName = new ImagedValue(imageId, displayName);
			Value = value;
			Name = name;
			key = CultureInfo.InvariantCulture.CompareInfo.GetSortKey(Name);
		}

		public bool Checked { get; set; }

		public virtual ImagedValue DisplayName
		{
			get;
			protected set;
		}

		[Browsable(false)]
		public virtual string Name
		{
			get;
			private set;
		}

		[Browsable(false)]
		public virtual object Value
		{
			get;
			set;
		}

		[Browsable(false)]
		public SortKey Key
		{
			get
			{
				return key;
			}
		}
	}
}
