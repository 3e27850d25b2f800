using Devart.Shell;
using System.Drawing;

namespace QueryBuilderSupport
{
	internal class LinkVisualStyle : MyY
	{
		public Color TextColor { get; private set; }

		public Color HighlightTextColor { get; private set; }

		public Color DisabledTextColor { get; private set; }

		/// <summary>
		/// Link text uses inverse colors; normal and highlighted are the same.
		/// </summary>
		public override void UpdateVisualStyle(IVisualStyleService s)
		{
			TextColor = HighlightTextColor = s.GetColor(SkinColors.TextInverseNormal);
			DisabledTextColor = s.GetColor(SkinColors.TextInverseDisabled);
		}
	}
}
