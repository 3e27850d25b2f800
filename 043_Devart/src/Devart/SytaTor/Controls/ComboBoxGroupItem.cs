/*
 * An image-combo item with the caption as both its value and its description, whose ToString
 * returns an empty string.
 */
using DevExpress.XtraEditors.Controls;

namespace Devart.SytaTor.Controls
{
	public class ComboBoxGroupItem : ImageComboBoxItem
	{
		private readonly string itemCaption;

		public string ItemCaption => itemCaption;

        public ComboBoxGroupItem(string itemCaption)
			: base(itemCaption, itemCaption)
		{
			this.itemCaption = itemCaption;
		}

		public override string ToString()
		{
			return string.Empty;
		}
	}
}
