/*
 * Draws memo text through StringPainter when the view info is MemoEditViewInfoEx and both text
 * drawing and HTML are allowed. Every other case falls back to the standard memo drawing.
 */
using DevExpress.Utils;
using DevExpress.Utils.Text;
using DevExpress.Utils.Text.Internal;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;

namespace Devart.Shell.UI.Controls
{
    class MemoExPainter : MemoEditPainter
    {
        protected override void DrawText(ControlGraphicsInfoArgs info)
        {
            var viewinfo = info.ViewInfo as MemoEditViewInfoEx;

            if (viewinfo != null && viewinfo.AllowDrawText && viewinfo.AllowHtmlString)
            {
                var str = viewinfo.GetPaintStringInfo(info);
                // GetPaintStringInfo already applied PaintAppearance colors; when the base painter
                // requests it, the view info's Appearance colors are applied on top.
                if (ShouldUpdateStringInfoAppearanceColors)
                    str.UpdateAppearanceColors(viewinfo.Appearance);

                StringPainter.Default.DrawString(info.Cache, str);
                return;
            }

            base.DrawText(info);
        }
    }
}
