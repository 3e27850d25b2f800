/*
 * Makes each label text piece use a filter-specific view info placed at the label's client
 * location, and exposes the owning node and the kind of element under the active item.
 */
using System;
using DevExpress.Utils.Frames;
using DevExpress.XtraEditors.Drawing;
namespace DevExpress.LegacyFiltering
{
	public class FilterLabelInfoViewInfo : LabelInfoViewInfo
	{
		public FilterLabelInfoViewInfo(ILabelInfo label) : base(label) { }
		protected override LabelInfoTextViewInfoBase CreateViewInfo(LabelInfoText infoText, int width) {
			return new FilterLabelInfoTextViewInfo(this, infoText, width, Label.ClientLocation);
		}
		public Node Owner { get { return Label is ILabelInfoEx ? ((ILabelInfoEx)Label).Owner : null; } }
		/// <summary>
		/// Returns None when there is no active item or when its tag is not a NodeElement.
		/// </summary>
		public ElementType ActiveItemType { get { return ActiveItem == null || !(ActiveItem.InfoText.Tag is NodeElement) ? ElementType.None : ((NodeElement)ActiveItem.InfoText.Tag).Type; } }
	}
}
