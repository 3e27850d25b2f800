using System;
using System.Collections.Generic;
using System.Text;
using DevExpress.XtraEditors;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Paint;
using DevExpress.LookAndFeel;

namespace Devart.SytaTor.QueryBuilder
{
	/// <summary>
	/// Provides the arguments passed to an <see cref="ColorListBox.ItemChoosed"/> event.
	/// </summary>
	internal class ChooseItemEventArgs : EventArgs
	{
		/// <summary>
		/// Gets the item choosed.
		/// </summary>
		public object Item;

		/// <summary>
		/// Gets the item index.
		/// </summary>
		public int ItemIndex;

		/// <summary>
		/// Initializes a new instance of the <see cref="ChooseItemEventArgs"/> class, using the specified item and item index.
		/// </summary>
		/// <param name="item">The choosed item.</param>
		/// <param name="itemIndex">The index of the choosed item.</param>
		public ChooseItemEventArgs(object item, int itemIndex)
		{
			this.Item = item;
			this.ItemIndex = itemIndex;
		}
	}

	/// <summary>
	/// Provides an item for the <see cref="ColorListBox"/>.
	/// </summary>
	internal class ListBoxItem : IFormattable
	{
		private List<string> strings;
		private string delimeter;
		private object tag;

		/// <summary>
		/// Initializes a new instance of the <see cref="ListBoxItem"/> class.
		/// </summary>
		/// <param name="strings">A collection of strings.</param>
		/// <param name="delimeter">String-delimeter.</param>
		public ListBoxItem(List<string> strings, string delimeter)
		{
			this.strings = strings;
			this.delimeter = delimeter;
		}

		/// <summary>
		/// Gets the collection of strings of a <see cref="ListBoxItem"/> object.
		/// </summary>
		/// <value>A <see cref="List&lt;String&gt;"/> object.</value>
		public List<string> Strings
		{
			get { return strings; }
		}

		/// <summary>
		/// Gets and sets tag object.
		/// </summary>
		/// <value>An <see cref="Object"/> object.</value>
		public object Tag
		{
			get { return tag; }
			set { tag = value; }
		}

		/// <summary>
		/// Returns the strings of the <see cref="ListBoxItem"/> joined by the delimeter.
		/// </summary>
		/// <returns>A <see cref="String"/> object.</returns>
		public override string ToString()
		{
			return ToString(null, System.Globalization.CultureInfo.CurrentCulture);
		}

		#region IFormattable Members

		/// <summary>
		/// Returns a string representation of the value.
		/// </summary>
		/// <param name="format">A format string.</param>
		/// <param name="formatProvider">A format provider.</param>
		/// <returns>A <see cref="System.String"/> object.</returns>
		public string ToString(string format, IFormatProvider formatProvider)
		{
			StringBuilder sb = new StringBuilder();

			for (int i = 0; i < strings.Count; i++)
			{
				string str = strings[i];

				if (sb.Length > 0)
					sb.Append(this.delimeter);

				// With the "html" format only the first string is bolded. The delimiter goes in
				// only between strings, so an empty list gives an empty string.
				if (i == 0 && format == "html")
					sb.AppendFormat(formatProvider, "<b>{0}</b>", str);
				else
					sb.Append(str);
			}
			return sb.ToString();
		}

		#endregion
	}

	/// <summary>
	/// Represents ListBox control with ability to display several colors in one item.
	/// </summary>
	internal class ColorListBox : ListBoxControl
	{
		bool highlightFocusedItems;

		/// <summary>
		/// Occurs when an item of the <see cref="ColorListBox"/> is choosed.
		/// </summary>
		public event EventHandler<ChooseItemEventArgs> ItemChoosed;

		/// <summary>
		/// Initializes a new instance of the <see cref="ColorListBox"/> class.
		/// </summary>
		public ColorListBox()
		{
			this.DrawItem += new ListBoxDrawItemEventHandler(ListBoxItemDrawer_DrawItem);
		}

		/// <summary>
		/// Gets or sets a value indicating whether the focused item should be highlighted.
		/// </summary>
		/// <value><b>true</b> if the focused item of the <see cref="ColorListBox"/> should be highlighted; otherwise, <b>false</b>.</value>
		public bool HighlightFocusedItems
		{
			get { return highlightFocusedItems; }
			set { highlightFocusedItems = value; }
		}

		#region Protected Members

		/// <summary>
		/// Raises the MouseDoubleClick event.
		/// </summary>
		/// <param name="e">A <b>MouseEventArgs</b> that contains the event data.</param>
		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);

			// IndexFromPoint returns a negative index for a point outside any item, so clicks on
			// empty space raise no event.
			int clickedIndex = this.IndexFromPoint(e.Location);
			if (clickedIndex >= 0)
				this.OnItemChoosed(new ChooseItemEventArgs(this.GetItem(clickedIndex), clickedIndex));
		}

		/// <summary>
		/// Raises the KeyPress event.
		/// </summary>
		/// <param name="e">A <see cref="KeyPressEventArgs"/> that contains the event data.</param>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			// A KeyPress handler that marks the key as handled stops ItemChoosed from being
			// raised.
			if (e.Handled)
				return;
			// Enter raises ItemChoosed with the current selection. If nothing is selected,
			// SelectedIndex is -1 and the item is null.
			if (e.KeyChar == '\r')
				this.OnItemChoosed(new ChooseItemEventArgs(this.SelectedItem, this.SelectedIndex));
		}

		/// <summary>
		/// Raises the ItemChoosed event.
		/// </summary>
		/// <param name="e">A <see cref="ChooseItemEventArgs"/> that contains the event data.</param>
		protected void OnItemChoosed(ChooseItemEventArgs e)
		{
			if (ItemChoosed != null)
				ItemChoosed(this, e);
		}

		#endregion

		private void ListBoxItemDrawer_DrawItem(object sender, ListBoxDrawItemEventArgs e)
		{
			ListBoxItem item = e.Item as ListBoxItem;
			if (item == null)
				return;

			List<string> strings = item.Strings;
			List<float> offsets = GetItemOffsets(strings, e);
			List<Color> colors = GetColors(strings);
			Graphics g = e.Graphics;
			bool isFocused = (e.State & DrawItemState.Focus) != 0;
			// The highlight fill and focus rectangle are drawn first, so the text painted next
			// stays on top of them.
			bool highlightItem = isFocused;

			if (highlightItem)
			{
				e.Cache.FillRectangle(e.Cache.GetSolidBrush(SystemColors.Highlight), e.Bounds);
				XPaint.Graphics.DrawFocusRectangle(g, e.Bounds, SystemColors.HighlightText, SystemColors.Highlight);
			}

			// This loop runs over offsets, which has one entry per string, while GetColors gives
			// at most two colours. So parts past the last colour are drawn in the last colour.
			for (int colorIndex = 0; colorIndex < offsets.Count; colorIndex++)
			{
				// When the item is focused and HighlightFocusedItems is false, every part is drawn
				// in the highlight text colour. Otherwise each part keeps its own colour.
				Color colorToUse = (isFocused && !this.highlightFocusedItems) ? SystemColors.HighlightText : colors[Math.Min(colorIndex, colors.Count - 1)];
				g.DrawString(strings[colorIndex], e.Appearance.Font, e.Cache.GetSolidBrush(colorToUse), offsets[colorIndex], e.Bounds.Y, StringFormat.GenericDefault);
			}

			// Setting Handled stops the default drawing. Items that are not ListBoxItem return
			// early and are drawn the default way.
			e.Handled = true;
		}

		private List<Color> GetColors(List<string> strings)
		{
			List<Color> colors = new List<Color>();
			Color color = LookAndFeelHelper.GetSystemColor(UserLookAndFeel.Default.ActiveLookAndFeel,
				SystemColors.WindowText);
			colors.Add(color);

			// Display database name
			if (strings.Count == 2)
			{
				Color dbColor = Color.FromArgb(128, 129, 131);
				colors.Add(dbColor);
			}
			return colors;
		}

		private List<float> GetItemOffsets(List<string> strings, ListBoxDrawItemEventArgs e)
		{
			List<float> offsets = new List<float>();

			float offset = e.Bounds.X;
			foreach (string text in strings)
			{
				offsets.Add(offset);
				// Each part starts where the measured width of the part before it ends. For
				// example, parts 40 and 25 pixels wide starting at X=2 give offsets 2 and 42.
				offset += e.Graphics.MeasureString(text, e.Appearance.Font).Width;
			}
			return offsets;
		}
	}
}
