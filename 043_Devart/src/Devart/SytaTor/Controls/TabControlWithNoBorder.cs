/*
 * Tab control that draws with a custom skin-based paint style. The static constructor adds the
 * style to the default paint styles once per type, and each instance selects it by name. The
 * style's view info uses grid-border tab mode and, when headers are hidden, stretches the page
 * area up to the top.
 */
using System.Drawing;
using DevExpress.XtraTab;
using DevExpress.XtraTab.ViewInfo;
using DevExpress.XtraTab.Registrator;
using DevExpress.Utils;
using DevExpress.Utils.Paint;

namespace Devart.SytaTor.Controls
{
	public class TabControlWithNoBorder : XtraTabControl
	{
		static TabControlWithNoBorder()
		{
			PaintStyleCollection.DefaultPaintStyles.Add(new PaintStyle());
		}

		public TabControlWithNoBorder()
		{
			// Must match the Name registered by the static constructor for the style to be found.
			PaintStyleName = PaintStyle.Name;
		}

		internal class PaintStyle : SkinViewInfoRegistrator
		{
			public static string Name
			{
				get { return "NoBordersTabControlPaintStyle"; }
			}

			public override string ViewName
			{
				get { return Name; }
			}

			public override BaseTabControlViewInfo CreateViewInfo(IXtraTab owner)
			{
				return new PaintStyleViewInfo(owner);
			}

			private class PaintStyleViewInfo : SkinTabControlViewInfo
			{
				public PaintStyleViewInfo(IXtraTab owner)
					: base(owner)
				{
					DrawGridBorderTabMode = true;
				}

				protected override Rectangle CalcPageClientBounds()
				{
					var pageClientBounds = base.CalcPageClientBounds();

					if (!IsShowHeader)
					{
						// Extends the height by the removed offset before zeroing Y, so Y=20 with
						// Height=300 becomes Y=0 with Height=320.
						pageClientBounds.Height = pageClientBounds.Height + pageClientBounds.Y;
						pageClientBounds.Y = 0;
					}

					return pageClientBounds;
				}
			}
		}
	}
}
