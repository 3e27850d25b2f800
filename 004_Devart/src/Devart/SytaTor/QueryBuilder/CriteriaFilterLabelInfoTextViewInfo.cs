/*
 * Draws the individual text pieces of a criteria label. Collapse toggles are drawn as tree expand
 * or collapse glyphs, and the '&' identifier maps to shell images. On Windows XP (5.1) and newer,
 * the glyph is drawn through the visual-styles theme API. If uxtheme.dll is missing or no theme
 * data is returned, the instance clears its flag and draws a plus or minus box by hand from then
 * on.
 */
using System;
using System.Runtime.InteropServices;

using DevExpress.LegacyFiltering;
using DevExpress.Utils.Frames;
using DevExpress.Utils.Drawing;
using System.Drawing;
using Devart.Shell;
using Devart.Common;
using System.Diagnostics.Contracts;

namespace Devart.SytaTor.QueryBuilder
{
    public class CriteriaFilterLabelInfoTextViewInfo : FilterLabelInfoTextViewInfo
    {
        #region Constants (1)

        private bool m_osSupportsVisualStyle;

        #endregion Constants

        #region Constructors (1)

        public CriteriaFilterLabelInfoTextViewInfo(FilterLabelInfoViewInfo viewInfo, LabelInfoText infoText, int width, Point location)
            : base(viewInfo, infoText, width, location)
        {
            OperatingSystem os = Environment.OSVersion;
            m_osSupportsVisualStyle = os.Version.Major > 5 || (os.Version.Major == 5 && os.Version.Minor >= 1); // for winxp and newer systems    
        }
        #endregion Constructors

        #region Methods (7)

        protected override void DrawButton(GraphicsCache cache)
        {
            // Only pieces whose second character is '$' (collapsed) or '%' (expanded) are drawn
            // here; the text must have at least two characters for this index.
            if (InfoText.Text[1] != '$' && InfoText.Text[1] != '%')
            {
                base.DrawButton(cache);
            }
            else
            {
                Rectangle draw = new Rectangle(TextElement.Bounds.Left, TextElement.Bounds.Top, TextElement.Bounds.Right, TextElement.Bounds.Bottom);

                int state = (InfoText.Text[1] == '$') ? 1 : 2;// 1: collapse, 2: expand 
                if (m_osSupportsVisualStyle)
                {
                    try
                    {
                        // TreeView: TVP_GLYPH - 2		
                        DrawThemeBackground(cache.Graphics, draw, 2, state);
                    }
                    catch (DllNotFoundException)
                    {
                        // Without uxtheme.dll the flag is cleared, so this call and every later
                        // call draw the box by hand.
                        m_osSupportsVisualStyle = false;
                    }
                }

                if (!m_osSupportsVisualStyle)
                {
                    // draw the box
                    using (System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.Black))
                    {
                        // gap between border of text element and box bounds
                        int gap = (TextElement.Bounds.Height / 4);

                        // Example for an element 16 pixels high: gap 4, box side 10 and center 5.
                        // The horizontal line runs from box.X+3 to box.X+7, and in the collapsed
                        // state a vertical line over the same span turns it into a plus.
                        Rectangle box = new Rectangle(TextElement.Bounds.Left + gap, TextElement.Bounds.Top + gap, (TextElement.Bounds.Height * 2 / 3), (TextElement.Bounds.Height * 2 / 3));

                        // outside box
                        cache.Graphics.DrawRectangle(pen, box);

                        int center = box.Width / 2;

                        // horizontal line
                        cache.Graphics.DrawLine(pen, box.X + gap - 1, box.Y + center, box.X + box.Width - gap + 1, box.Y + center);

                        // if we want to draw vertical line then sign is: '+', otherwise: '-' 
                        if (state == 1)
                        {
                            // vertical line
                            cache.Graphics.DrawLine(pen, box.X + center, box.Y + gap - 1, box.X + center, box.Y + box.Height - gap + 1);
                        }
                    }
                }
            }
        }

        protected override Image GetImage(char textIdentifier, int imageIndex)
        {
            // Images for '&' are taken straight from the shell image list, at the index that
            // GetImageIndex supplies.
            if (textIdentifier == '&')
                return ServiceManager.Images.Images.Images[imageIndex];
            else
                return base.GetImage(textIdentifier, imageIndex);
        }

        protected override int GetImageIndex(char textIdentifier, bool active)
        {
            if (textIdentifier == '&')
            {
                // Inactive and active pieces use two different shell images.
                if (!active)
                    return ServiceManager.Images.GetImageIndex(2004);
                else
                    return ServiceManager.Images.GetImageIndex(2005);
            }
            return base.GetImageIndex(textIdentifier, active);
        }
        public void DrawThemeBackground(Graphics graphics, Rectangle draw, int part, int state)
        {
            if (graphics == null)
                return;

            IntPtr hwnd = IntPtr.Zero;
            // Theme data for the TreeView class is opened without a window handle. A zero result
            // clears the flag, so DrawButton draws the box by hand once this call returns.
            IntPtr o = UnsafeNativeMethods.OpenThemeData(hwnd, "TreeView");
            if (o == IntPtr.Zero)
                m_osSupportsVisualStyle = false;

            // The device context is taken from the Graphics object for the native call and
            // released before the theme handle is closed.
            IntPtr hdc = graphics.GetHdc();
            UnsafeNativeMethods.DrawThemeBackground(o, hdc, part, state, ref draw, IntPtr.Zero);
            graphics.ReleaseHdc(hdc);
            if (o != IntPtr.Zero)
                CloseThemeData(o);
        }

        [DllImport("uxtheme.dll")]
        private static extern int CloseThemeData(IntPtr hTheme);

        #endregion Methods
    }
}
