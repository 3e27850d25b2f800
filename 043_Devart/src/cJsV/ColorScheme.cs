/*
 * Holds one set of base and highlight colors for painting and answers each color request either
 * from an OJ8w lookup for the current style or from colors derived locally. The constructor
 * detects low color depth, creates styleColors, turns on both use-style flags and sets Office2003,
 * then derives base colors from SystemColors.Control and highlight colors from
 * SystemColors.Highlight. A getter returns the styleColors value only when its group flag is set
 * and GetStyle() returns Office2003 or IDE2005. Otherwise it returns a stored derived field or a
 * ControlPaint variant of one. The instance owns styleColors and releases it in Dispose.
 */
namespace cJsV
{
    using Crownwood.DotNetMagic.Common;
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    internal class ColorScheme : IDisposable
    {
        /// <summary>
        /// True only when ColorHelper.GetColorDepth returned exactly 8; it is passed to every kJob
        /// derivation.
        /// </summary>
        private bool lowColorDepth;
        /// <summary>
        /// The base flag gates the styleColors lookup in the base, shade, alt, accent, edge,
        /// light-light and dark-dark getters. The highlight flag gates every Highlight getter.
        /// </summary>
        private bool useStyleBaseColors;
        private bool useStyleHighlightColors;
        /// <summary>
        /// Set by DefineBaseColors. baseColor is also read by DefineHighlightColors to build
        /// highlightBlendColor.
        /// </summary>
        private Color baseColor;
        private Color baseBlendColor;
        private Color shadeColor;
        private Color altColor;
        private Color accentColor;
        /// <summary>
        /// Set by DefineHighlightColors from the color passed to it; only highlightBlendColor also
        /// depends on baseColor.
        /// </summary>
        private Color highlightColor;
        private Color highlightDarkColor;
        private Color highlightBlendColor;
        private Color highlightBorderColor;
        private Color highlightPressedColor;
        private Color highlightTrackColor;
        private Color highlightAltColor;
        /// <summary>
        /// Derived in DefineBaseColors together with the other base colors.
        /// </summary>
        private Color edgeColor;
        private Color edgeAltColor;
        /// <summary>
        /// Read through GetStyle; styleColors is consulted only for Office2003 and IDE2005.
        /// </summary>
        private VisualStyle style;
        /// <summary>
        /// Owned by this instance: created in the constructor, disposed in Dispose, and queried by
        /// getters with the current style.
        /// </summary>
        private OJ8w styleColors;

        public ColorScheme()
        {
            // Computed before anything else because every kJob call in both Define methods takes
            // lowColorDepth as an argument.
            this.lowColorDepth = ColorHelper.GetColorDepth() == 8;
            this.styleColors = new OJ8w();
            this.useStyleBaseColors = true;
            this.useStyleHighlightColors = true;
            this.style = VisualStyle.Office2003;
            // DefineBaseColors must run before DefineHighlightColors, because highlightBlendColor
            // is derived from baseColor. In the reverse order it would be built from the field's
            // default Color.
            this.DefineBaseColors(SystemColors.Control);
            this.DefineHighlightColors(SystemColors.Highlight);
        }

        public void Dispose()
        {
            // styleColors is the only owned resource; every other field is a Color value.
            this.styleColors.Dispose();
        }

        /// <summary>
        /// Virtual, and every getter calls GetStyle() instead of reading the field, so a subclass
        /// override decides whether styleColors or the local colors are used.
        /// </summary>
        public virtual VisualStyle GetStyle()
        {
            return this.style;
        }

        /// <summary>
        /// Stores the value as given without passing it through ColorHelper.ValidateStyle. No
        /// stored color is recomputed, because getters read the style at call time.
        /// </summary>
        public virtual void SetStyle(VisualStyle value)
        {
            this.style = value;
        }

        /// <summary>
        /// Calls pJ8u on styleColors only. The locally derived fields change only through
        /// DefineBaseColors and DefineHighlightColors.
        /// </summary>
        public void RefreshStyleColors()
        {
            this.styleColors.pJ8u();
        }

        public bool GetUseStyleBaseColors()
        {
            return this.useStyleBaseColors;
        }

        /// <summary>
        /// With false, every base-group getter returns its local fallback for any style.
        /// </summary>
        public void SetUseStyleBaseColors(bool value)
        {
            this.useStyleBaseColors = value;
        }

        public bool GetUseStyleHighlightColors()
        {
            return this.useStyleHighlightColors;
        }

        /// <summary>
        /// With false, every highlight-group getter returns its local fallback for any style.
        /// </summary>
        public void SetUseStyleHighlightColors(bool value)
        {
            this.useStyleHighlightColors = value;
        }

        /// <summary>
        /// Stores color as baseColor and derives the shade, alt, edge, edge-alt and accent colors
        /// through kJob. baseBlendColor is 95% base plus 5% shade, e.g. base R 200 and shade R 100
        /// give 190 + 5 = 195. highlightBlendColor is not rebuilt here, so it keeps the baseColor
        /// that was current when DefineHighlightColors last ran.
        /// </summary>
        public void DefineBaseColors(Color color)
        {
            this.baseColor = color;
            this.shadeColor = kJob.OJ0f(this.baseColor, this.lowColorDepth);
            this.baseBlendColor = ColorHelper.MergeColors(this.baseColor, 0.95f, this.shadeColor, 0.05f);
            this.altColor = kJob.mJ0x(this.baseColor, this.lowColorDepth);
            this.edgeColor = kJob.cJ02(this.baseColor, this.lowColorDepth);
            this.edgeAltColor = kJob.SJ0M(this.baseColor, this.lowColorDepth);
            this.accentColor = kJob.aJ01(this.baseColor, this.lowColorDepth);
        }

        public void DefineHighlightColors(Color color)
        {
            // The color passed in is not stored itself. All seven highlight fields are kJob
            // derivations of it, and the blend also uses the current baseColor.
            this.highlightColor = kJob.IJ0Z(color, this.lowColorDepth);
            this.highlightDarkColor = kJob.VJ0g(color, this.lowColorDepth);
            this.highlightBlendColor = kJob.sJ0H(color, this.baseColor, this.lowColorDepth);
            this.highlightAltColor = kJob.jJ0y(color, this.lowColorDepth);
            this.highlightBorderColor = kJob.YJ0T(color, this.lowColorDepth);
            this.highlightTrackColor = kJob.fJ05(color, this.lowColorDepth);
            this.highlightPressedColor = kJob.JJ0i(color, this.lowColorDepth);
        }

        public Color GetBaseColor()
        {
            // This check is shared by every getter below: style colors win only when the group
            // flag is set and the style is Office2003 or IDE2005. Any other style falls through to
            // the local value.
            if (this.useStyleBaseColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.qJ8a(this.GetStyle());
                }
            }
            return this.baseColor;
        }

        public Color GetBaseBlendColor()
        {
            // Never consults the flags or styleColors, so it always returns the MergeColors result
            // from the last DefineBaseColors call.
            return this.baseBlendColor;
        }

        /// <summary>
        /// GetBaseColor, GetBaseColor1, GetBaseColor2 and GetBaseColor3 query different styleColors
        /// members but share baseColor as their fallback. Outside the two styles they all return
        /// the same color.
        /// </summary>
        public Color GetBaseColor1()
        {
            if (this.useStyleBaseColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.IJ8v(this.GetStyle());
                }
            }
            return this.baseColor;
        }

        public Color GetBaseColor2()
        {
            if (this.useStyleBaseColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.XJ8o(this.GetStyle());
                }
            }
            return this.baseColor;
        }

        public Color GetBaseColor3()
        {
            if (this.useStyleBaseColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.AJ80(this.GetStyle());
                }
            }
            return this.baseColor;
        }

        /// <summary>
        /// Shade getters 1 to 7 each query their own styleColors member, but all fall back to the
        /// single shadeColor.
        /// </summary>
        public Color GetShadeColor1()
        {
            if (this.useStyleBaseColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.FJ8B(this.GetStyle());
                }
            }
            return this.shadeColor;
        }

        /// <summary>
        /// The fallback ControlPaint.Dark(shadeColor) is recomputed on every call rather than
        /// stored.
        /// </summary>
        public Color GetShadeDarkColor()
        {
            if (this.useStyleBaseColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.zJ8F(this.GetStyle());
                }
            }
            return ControlPaint.Dark(this.shadeColor);
        }

        /// <summary>
        /// The fallback is accentColor from the last DefineBaseColors call.
        /// </summary>
        public Color GetAccentColor()
        {
            if (this.useStyleBaseColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.FJ8e(this.GetStyle());
                }
            }
            return this.accentColor;
        }

        /// <summary>
        /// GetHighlightColor1 and GetHighlightColor2 both fall back to highlightColor, which is the
        /// kJob result rather than the raw color given to DefineHighlightColors.
        /// </summary>
        public Color GetHighlightColor1()
        {
            if (this.useStyleHighlightColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.XJ88(this.GetStyle());
                }
            }
            return this.highlightColor;
        }

        public Color GetHighlightColor2()
        {
            if (this.useStyleHighlightColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.UJ84(this.GetStyle());
                }
            }
            return this.highlightColor;
        }

        /// <summary>
        /// Both dark highlight getters share highlightDarkColor as their fallback.
        /// </summary>
        public Color GetHighlightDarkColor1()
        {
            if (this.useStyleHighlightColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.yJ8I(this.GetStyle());
                }
            }
            return this.highlightDarkColor;
        }

        public Color GetHighlightDarkColor2()
        {
            if (this.useStyleHighlightColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.EJ8U(this.GetStyle());
                }
            }
            return this.highlightDarkColor;
        }

        /// <summary>
        /// Both blend getters fall back to highlightBlendColor, which reflects baseColor as it was
        /// when DefineHighlightColors ran.
        /// </summary>
        public Color GetHighlightBlendColor1()
        {
            if (this.useStyleHighlightColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.MJ83(this.GetStyle());
                }
            }
            return this.highlightBlendColor;
        }

        public Color GetHighlightBlendColor2()
        {
            if (this.useStyleHighlightColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.oJ8E(this.GetStyle());
                }
            }
            return this.highlightBlendColor;
        }

        /// <summary>
        /// Alt highlight getters 1 to 3 share highlightAltColor as their fallback.
        /// </summary>
        public Color GetHighlightAltColor1()
        {
            if (this.useStyleHighlightColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.zJ8P(this.GetStyle());
                }
            }
            return this.highlightAltColor;
        }

        /// <summary>
        /// Uses the base flag rather than the highlight flag, even though it sits among the
        /// highlight getters.
        /// </summary>
        public Color GetShadeColor2()
        {
            if (this.useStyleBaseColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.YJ8b(this.GetStyle());
                }
            }
            return this.shadeColor;
        }

        public Color GetHighlightAltColor2()
        {
            if (this.useStyleHighlightColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.qJ8q(this.GetStyle());
                }
            }
            return this.highlightAltColor;
        }

        public Color GetHighlightAltColor3()
        {
            if (this.useStyleHighlightColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.IJ8A(this.GetStyle());
                }
            }
            return this.highlightAltColor;
        }

        /// <summary>
        /// The fallback is the kJob-derived highlightBorderColor.
        /// </summary>
        public Color GetHighlightBorderColor()
        {
            if (this.useStyleHighlightColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.MJ8O(this.GetStyle());
                }
            }
            return this.highlightBorderColor;
        }

        /// <summary>
        /// The fallback is highlightTrackColor, derived alongside the other highlight colors.
        /// </summary>
        public Color GetHighlightTrackColor()
        {
            if (this.useStyleHighlightColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.pJ8r(this.GetStyle());
                }
            }
            return this.highlightTrackColor;
        }

        /// <summary>
        /// The fallback is highlightPressedColor from the last DefineHighlightColors call.
        /// </summary>
        public Color GetHighlightPressedColor()
        {
            if (this.useStyleHighlightColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.rJ8m(this.GetStyle());
                }
            }
            return this.highlightPressedColor;
        }

        /// <summary>
        /// Alt getters 1 to 4 query separate styleColors members but share altColor as their
        /// fallback.
        /// </summary>
        public Color GetAltColor1()
        {
            if (this.useStyleBaseColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.fJ8G(this.GetStyle());
                }
            }
            return this.altColor;
        }

        public Color GetShadeColor3()
        {
            if (this.useStyleBaseColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.UJ8t(this.GetStyle());
                }
            }
            return this.shadeColor;
        }

        public Color GetAltColor2()
        {
            if (this.useStyleBaseColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.xJ8V(this.GetStyle());
                }
            }
            return this.altColor;
        }

        public Color GetShadeColor4()
        {
            if (this.useStyleBaseColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.sJ8z(this.GetStyle());
                }
            }
            return this.shadeColor;
        }

        public Color GetShadeColor5()
        {
            if (this.useStyleBaseColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.UJ46(this.GetStyle());
                }
            }
            return this.shadeColor;
        }

        public Color GetAltColor3()
        {
            if (this.useStyleBaseColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.zJ49(this.GetStyle());
                }
            }
            return this.altColor;
        }

        public Color GetShadeColor6()
        {
            if (this.useStyleBaseColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.QJ4l(this.GetStyle());
                }
            }
            return this.shadeColor;
        }

        public Color GetAltColor4()
        {
            if (this.useStyleBaseColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.sJ4R(this.GetStyle());
                }
            }
            return this.altColor;
        }

        /// <summary>
        /// Edge getters 1 to 4 all fall back to edgeColor.
        /// </summary>
        public Color GetEdgeColor1()
        {
            if (this.useStyleBaseColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.hJ4j(this.GetStyle());
                }
            }
            return this.edgeColor;
        }

        public Color GetEdgeColor2()
        {
            if (this.useStyleBaseColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.dJ4K(this.GetStyle());
                }
            }
            return this.edgeColor;
        }

        public Color GetEdgeColor3()
        {
            if (this.useStyleBaseColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.SJ4L(this.GetStyle());
                }
            }
            return this.edgeColor;
        }

        public Color GetEdgeColor4()
        {
            if (this.useStyleBaseColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.FJ47(this.GetStyle());
                }
            }
            return this.edgeColor;
        }

        public Color GetShadeColor7()
        {
            if (this.useStyleBaseColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.HJ4H(this.GetStyle());
                }
            }
            return this.shadeColor;
        }

        /// <summary>
        /// The fallback ControlPaint.LightLight(baseColor) is computed on every call, not stored.
        /// </summary>
        public Color GetLightLightColor()
        {
            if (this.useStyleBaseColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.SJ4Z(this.GetStyle());
                }
            }
            return ControlPaint.LightLight(this.baseColor);
        }

        /// <summary>
        /// The fallback ControlPaint.DarkDark(baseColor) is computed on every call, not stored.
        /// </summary>
        public Color GetDarkDarkColor()
        {
            if (this.useStyleBaseColors)
            {
                if ((this.GetStyle() == VisualStyle.Office2003) || (this.GetStyle() == VisualStyle.IDE2005))
                {
                    return this.styleColors.IJ4g(this.GetStyle());
                }
            }
            return ControlPaint.DarkDark(this.baseColor);
        }
    }
}
