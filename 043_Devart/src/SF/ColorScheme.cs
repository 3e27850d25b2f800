/*
 * Holds the palette used for drawing. It works in two layers: colours computed from a base colour
 * and a highlight colour, and theme colours held in an xa3 instance. The computed colours are
 * produced by qNV functions. Each of those functions receives the low-colour flag, which is fixed
 * once in the constructor. Every public colour property decides on each read: if the matching
 * use-theme flag is on and Style is Office2003 or IDE2005, it returns the xa3 value for that
 * style; otherwise it returns a computed field. SetBaseColor must run before SetHighlightColor,
 * because one highlight shade reads baseColor. Dispose releases the xa3 instance.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Common;

namespace SF
{
    internal class ColorScheme : IDisposable
    {
        /// <summary>
        /// The low-colour flag is set only when the depth product is exactly 8, and it is never
        /// updated afterwards. The base colour is set before the highlight colour so that
        /// highlightShade3 sees the system control colour and not Color.Empty.
        /// </summary>
        public ColorScheme()
        {
            this.isLowColor = (ColorHelper.GetColorDepth() == 8);
            this.themeColors = new xa3();
            this.useThemeBaseColors = true;
            this.useThemeHighlightColors = true;
            this.style = VisualStyle.Office2003;
            this.SetBaseColor(SystemColors.Control);
            this.SetHighlightColor(SystemColors.Highlight);
        }

        /// <summary>
        /// Disposes only the theme colour object; the Color fields hold no resources.
        /// </summary>
        public void Dispose()
        {
            this.themeColors.Dispose();
        }

        /// <summary>
        /// Virtual, and every colour getter reads it through this.Style, so an override changes
        /// which branch they take. Setting it recomputes nothing, because the theme/computed choice
        /// is made on each read.
        /// </summary>
        public virtual VisualStyle Style
        {
            get
            {
                return this.style;
            }
            set
            {
                this.style = value;
            }
        }

        /// <summary>
        /// Passes straight to the theme object; the computed fields from SetBaseColor and
        /// SetHighlightColor are left untouched.
        /// </summary>
        public void RefreshThemeColors()
        {
            this.themeColors.SaR();
        }

        /// <summary>
        /// Governs the base, blend-free shade, mid, tone, accent, light and dark properties. It has
        /// no effect on the highlight properties. It defaults to true.
        /// </summary>
        public bool UseThemeBaseColors
        {
            get
            {
                return this.useThemeBaseColors;
            }
            set
            {
                this.useThemeBaseColors = value;
            }
        }

        /// <summary>
        /// Governs only the HighlightColor1–12 properties; it defaults to true.
        /// </summary>
        public bool UseThemeHighlightColors
        {
            get
            {
                return this.useThemeHighlightColors;
            }
            set
            {
                this.useThemeHighlightColors = value;
            }
        }

        /// <summary>
        /// Recomputes every base-derived field from the new colour. highlightShade3 is not
        /// recomputed here, so it keeps the base that was current when SetHighlightColor last ran.
        /// </summary>
        public void SetBaseColor(Color color)
        {
            this.baseColor = color;
            this.shadeColor = qNV.kNL(this.baseColor, this.isLowColor);
            // 95% base plus 5% shade via MixColors; for example, base R 200 and shade R 100 give
            // 190+5=195.
            this.blendColor = ColorHelper.MixColors(this.baseColor, 0.95f, this.shadeColor, 0.05f);
            this.midColor = qNV.ANg(this.baseColor, this.isLowColor);
            this.toneColor = qNV.lNu(this.baseColor, this.isLowColor);
            this.extraColor = qNV.ONo(this.baseColor, this.isLowColor);
            this.accentColor = qNV.qN6(this.baseColor, this.isLowColor);
        }

        /// <summary>
        /// Fills all seven highlight shades from one colour; the numbering of the shades does not
        /// follow the HighlightColor numbering.
        /// </summary>
        public void SetHighlightColor(Color color)
        {
            this.highlightShade1 = qNV.IND(color, this.isLowColor);
            this.highlightShade2 = qNV.gN8(color, this.isLowColor);
            // This shade also depends on baseColor, which is why the constructor sets the base
            // colour first.
            this.highlightShade3 = qNV.LNh(color, this.baseColor, this.isLowColor);
            this.highlightShade4 = qNV.IN4(color, this.isLowColor);
            this.highlightShade5 = qNV.zNC(color, this.isLowColor);
            this.highlightShade6 = qNV.aN9(color, this.isLowColor);
            this.highlightShade7 = qNV.xNE(color, this.isLowColor);
        }

        /// <summary>
        /// BaseColor and BaseColor1–3 all fall back to the same baseColor field and differ only in
        /// which theme value they return.
        /// </summary>
        public Color BaseColor
        {
            get
            {
                if (this.useThemeBaseColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.nat(this.Style);
                }
                return this.baseColor;
            }
        }

        /// <summary>
        /// Never consults the theme: it is always the computed 95/5 mix, even when BaseColor comes
        /// from the theme.
        /// </summary>
        public Color BaseBlendColor
        {
            get
            {
                return this.blendColor;
            }
        }

        public Color BaseColor1
        {
            get
            {
                if (this.useThemeBaseColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.iaG(this.Style);
                }
                return this.baseColor;
            }
        }

        public Color BaseColor2
        {
            get
            {
                if (this.useThemeBaseColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.qak(this.Style);
                }
                return this.baseColor;
            }
        }

        public Color BaseColor3
        {
            get
            {
                if (this.useThemeBaseColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.Ha7(this.Style);
                }
                return this.baseColor;
            }
        }

        /// <summary>
        /// ShadeColor1–7 all fall back to the same shadeColor; only their theme values differ.
        /// </summary>
        public Color ShadeColor1
        {
            get
            {
                if (this.useThemeBaseColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.GaX(this.Style);
                }
                return this.shadeColor;
            }
        }

        /// <summary>
        /// Without the theme, this is a darker variant of shadeColor produced by ControlPaint.Dark,
        /// computed on each read.
        /// </summary>
        public Color DarkShadeColor
        {
            get
            {
                if (this.useThemeBaseColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.ban(this.Style);
                }
                return ControlPaint.Dark(this.shadeColor);
            }
        }

        /// <summary>
        /// Uses the base-colour flag, not the highlight flag, even though it reads a colour
        /// computed from the base.
        /// </summary>
        public Color AccentColor
        {
            get
            {
                if (this.useThemeBaseColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.vdZ(this.Style);
                }
                return this.accentColor;
            }
        }

        /// <summary>
        /// Falls back to highlightShade1, as HighlightColor2 does; the fallback pairs are 1–2 to
        /// shade1, 3–4 to shade2 and 5–6 to shade3.
        /// </summary>
        public Color HighlightColor1
        {
            get
            {
                if (this.useThemeHighlightColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.ka1(this.Style);
                }
                return this.highlightShade1;
            }
        }

        public Color HighlightColor2
        {
            get
            {
                if (this.useThemeHighlightColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.Yav(this.Style);
                }
                return this.highlightShade1;
            }
        }

        public Color HighlightColor3
        {
            get
            {
                if (this.useThemeHighlightColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.faz(this.Style);
                }
                return this.highlightShade2;
            }
        }

        public Color HighlightColor4
        {
            get
            {
                if (this.useThemeHighlightColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.gdx(this.Style);
                }
                return this.highlightShade2;
            }
        }

        public Color HighlightColor5
        {
            get
            {
                if (this.useThemeHighlightColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.lds(this.Style);
                }
                return this.highlightShade3;
            }
        }

        public Color HighlightColor6
        {
            get
            {
                if (this.useThemeHighlightColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.Wdf(this.Style);
                }
                return this.highlightShade3;
            }
        }

        /// <summary>
        /// HighlightColor7, 8 and 9 share the highlightShade4 fallback.
        /// </summary>
        public Color HighlightColor7
        {
            get
            {
                if (this.useThemeHighlightColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.UaJ(this.Style);
                }
                return this.highlightShade4;
            }
        }

        /// <summary>
        /// Checks useThemeBaseColors; it sits among the highlight properties but behaves like the
        /// other ShadeColor properties.
        /// </summary>
        public Color ShadeColor2
        {
            get
            {
                if (this.useThemeBaseColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.qdO(this.Style);
                }
                return this.shadeColor;
            }
        }

        public Color HighlightColor8
        {
            get
            {
                if (this.useThemeHighlightColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.bdq(this.Style);
                }
                return this.highlightShade4;
            }
        }

        public Color HighlightColor9
        {
            get
            {
                if (this.useThemeHighlightColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.ydV(this.Style);
                }
                return this.highlightShade4;
            }
        }

        /// <summary>
        /// HighlightColor10 uses highlightShade5, HighlightColor11 uses highlightShade6 and
        /// HighlightColor12 uses highlightShade7, one to one.
        /// </summary>
        public Color HighlightColor10
        {
            get
            {
                if (this.useThemeHighlightColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.qdy(this.Style);
                }
                return this.highlightShade5;
            }
        }

        public Color HighlightColor11
        {
            get
            {
                if (this.useThemeHighlightColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.gdw(this.Style);
                }
                return this.highlightShade6;
            }
        }

        public Color HighlightColor12
        {
            get
            {
                if (this.useThemeHighlightColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.vd5(this.Style);
                }
                return this.highlightShade7;
            }
        }

        /// <summary>
        /// MidColor1–4 share the midColor fallback.
        /// </summary>
        public Color MidColor1
        {
            get
            {
                if (this.useThemeBaseColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.rd0(this.Style);
                }
                return this.midColor;
            }
        }

        public Color ShadeColor3
        {
            get
            {
                if (this.useThemeBaseColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.qdA(this.Style);
                }
                return this.shadeColor;
            }
        }

        public Color MidColor2
        {
            get
            {
                if (this.useThemeBaseColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.Xdm(this.Style);
                }
                return this.midColor;
            }
        }

        public Color ShadeColor4
        {
            get
            {
                if (this.useThemeBaseColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.sdF(this.Style);
                }
                return this.shadeColor;
            }
        }

        public Color ShadeColor5
        {
            get
            {
                if (this.useThemeBaseColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.IdS(this.Style);
                }
                return this.shadeColor;
            }
        }

        public Color MidColor3
        {
            get
            {
                if (this.useThemeBaseColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.BdN(this.Style);
                }
                return this.midColor;
            }
        }

        public Color ShadeColor6
        {
            get
            {
                if (this.useThemeBaseColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.gdj(this.Style);
                }
                return this.shadeColor;
            }
        }

        public Color MidColor4
        {
            get
            {
                if (this.useThemeBaseColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.jdQ(this.Style);
                }
                return this.midColor;
            }
        }

        /// <summary>
        /// ToneColor1–4 share the toneColor fallback.
        /// </summary>
        public Color ToneColor1
        {
            get
            {
                if (this.useThemeBaseColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.cdT(this.Style);
                }
                return this.toneColor;
            }
        }

        public Color ToneColor2
        {
            get
            {
                if (this.useThemeBaseColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.Yda(this.Style);
                }
                return this.toneColor;
            }
        }

        public Color ToneColor3
        {
            get
            {
                if (this.useThemeBaseColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.mdd(this.Style);
                }
                return this.toneColor;
            }
        }

        public Color ToneColor4
        {
            get
            {
                if (this.useThemeBaseColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.xdB(this.Style);
                }
                return this.toneColor;
            }
        }

        public Color ShadeColor7
        {
            get
            {
                if (this.useThemeBaseColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.odD(this.Style);
                }
                return this.shadeColor;
            }
        }

        /// <summary>
        /// Without the theme, this is the lightest ControlPaint variant of baseColor, recomputed on
        /// every read.
        /// </summary>
        public Color LightLightColor
        {
            get
            {
                if (this.useThemeBaseColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.Sde(this.Style);
                }
                return ControlPaint.LightLight(this.baseColor);
            }
        }

        /// <summary>
        /// Without the theme, this is the darkest ControlPaint variant of baseColor, recomputed on
        /// every read.
        /// </summary>
        public Color DarkDarkColor
        {
            get
            {
                if (this.useThemeBaseColors && (this.Style == VisualStyle.Office2003 || this.Style == VisualStyle.IDE2005))
                {
                    return this.themeColors.EdH(this.Style);
                }
                return ControlPaint.DarkDark(this.baseColor);
            }
        }

        /// <summary>
        /// Set once in the constructor and passed to every qNV call, so the computed palette
        /// follows the colour depth seen at construction.
        /// </summary>
        private bool isLowColor;

        private bool useThemeBaseColors;

        private bool useThemeHighlightColors;

        /// <summary>
        /// This is the last colour passed to SetBaseColor. It is used directly by the non-theme
        /// fallbacks and, through SetHighlightColor, by highlightShade3.
        /// </summary>
        private Color baseColor;

        private Color blendColor;

        private Color shadeColor;

        private Color midColor;

        private Color accentColor;

        /// <summary>
        /// These seven fields are written only by SetHighlightColor and read only by the
        /// HighlightColor fallbacks.
        /// </summary>
        private Color highlightShade1;

        private Color highlightShade2;

        private Color highlightShade3;

        private Color highlightShade5;

        private Color highlightShade7;

        private Color highlightShade6;

        private Color highlightShade4;

        private Color toneColor;

        private Color extraColor;

        /// <summary>
        /// Defaults to Office2003 in the constructor. It is one of the two styles that enable the
        /// theme branch.
        /// </summary>
        private VisualStyle style;

        /// <summary>
        /// Created in the constructor and disposed in Dispose. Each theme read passes the current
        /// Style to it.
        /// </summary>
        private xa3 themeColors;
    }
}
