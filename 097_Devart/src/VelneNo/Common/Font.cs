/*
 * Caches font entries per style and, in the measuring variant, character widths. FontStyleCache
 * holds one entry of type e for each FontStyle of a single base font. It creates each entry
 * through the virtual CreateEntry on first request and tracks the current entry, whether all
 * entries share its egy() value, and the largest f among them. SelectedFontStyleCache makes
 * MeasuredEntry objects instead, and on a repeat request passes the entry's d to
 * BinaryConverter.SelectObject with its device context. MeasuredEntry reads widths for codes 0 to
 * 255 up front and measures other characters singly, caching each result.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Diagnostics;

namespace VelneNo.Common
{
    internal class MeasuredEntry : e
    {
        /// <summary>
        /// Widths for characters above 255, filled lazily by GetCharWidth; stays null when
        /// SkipMeasuring returns true.
        /// </summary>
        Hashtable charHash = null;
        int[] charArray = new int[256];

        public MeasuredEntry(System.Drawing.Font font, IntPtr dc)
            : base(font, dc)
        {
            // SkipMeasuring is virtual and runs here before any subclass constructor body, so an
            // override can rely only on state that is already set.
            if (!this.SkipMeasuring())
            {
                InitAsciiWidths();
            }
        }

        protected virtual bool SkipMeasuring()
        {
            return false;
        }

        /// <summary>
        /// Selects d into egw, then passes the one-character string to BinaryConverter.a; only the
        /// width of the resulting size is returned.
        /// </summary>
        protected int MeasureChar(char c)
        {
            Size size = new Size();

            BinaryConverter.SelectObject(egw, this.d);
            BinaryConverter.a(egw, c.ToString(), 1, ref size);
            return size.Width;
        }

        protected void InitAsciiWidths()
        {
            charHash = new Hashtable();
            BinaryConverter.a(egw, 0, 255, ref charArray);
        }

        /// <summary>
        /// For example, 'A' (65) is read from charArray[65], while '€' (8364) is measured on first
        /// use and then served from charHash. When SkipMeasuring is true, every character gets
        /// egy() instead, and the null charHash is never touched.
        /// </summary>
        public int GetCharWidth(char c)
        {
            if (SkipMeasuring())
            {
                return egy();
            }
            else if (c <= 255)
            {
                return charArray[(int)c];
            }
            else
            {
                object val = charHash[c];
                if (val == null)
                {
                    val = MeasureChar(c);
                    charHash.Add(c, val);
                }
                return (int)val;
            }
        }
    }

    internal class FontStyleCache
    {
        private Hashtable styles;
        private e font;
        private bool isDefault;
        private int height;

        private Font baseFont;

        protected IntPtr deviceContext;

        ~FontStyleCache()
        {
            styles.Clear();
        }

        public FontStyleCache(System.Drawing.Font font, IntPtr dc)
        {
            this.baseFont = font;
            this.deviceContext = dc;
            styles = new Hashtable();
        }
        /// <summary>
        /// isDefault starts from font.g and is cleared if any cached entry's egy() differs from the
        /// current entry's. height becomes the largest f across entries. The method reports whether
        /// either value changed. With no current entry, both are reset to false and 0.
        /// </summary>
        private bool PrepareIsDefaultAndHeight()
        {
            bool oldValue = isDefault;
            int oldHeight = height;
            isDefault = false;
            height = 0;
            if (font != null)
            {
                isDefault = font.g;
                int defaultHeight = font.egy();
                foreach (e styleFnt in styles.Values)
                {
                    if (isDefault && styleFnt.egy() != defaultHeight)
                    {
                        isDefault = false;
                    }
                    height = Math.Max(height, styleFnt.f);
                }
            }
            return (oldValue != isDefault || oldHeight != height);
        }

        protected virtual e CreateEntry(System.Drawing.Font font)
        {
            return new e(font, this.deviceContext);
        }

        protected virtual void OnEntrySelected(e font)
        {

        }

        /// <summary>
        /// Returns null without a base font. Otherwise the requested style becomes CurrentEntry;
        /// OnEntrySelected fires only on a cache hit, never for a newly created entry.
        /// </summary>
        public e GetEntry(System.Drawing.FontStyle style)
        {
            if (baseFont == null)
            {
                return null;
            }
            font = (e)styles[style];
            if (font == null)
            {
                Font fnt = baseFont;
                // Reuses the base font when its style already matches; otherwise builds one with
                // the same family and size.
                if (baseFont.Style != style)
                {
                    fnt = new Font(baseFont.FontFamily, baseFont.Size, style);
                }

                font = CreateEntry(fnt);

                styles.Add(style, font);
                // Runs after styles.Add and after font is set, since both feed the recomputation.
                this.PrepareIsDefaultAndHeight();
            }
            else
            {
                OnEntrySelected(font);
            }

            return font;
        }

        public e CurrentEntry
        {
            [DebuggerStepThrough()]
            get
            {
                return font;
            }
        }

        public bool IsReady
        {
            [DebuggerStepThrough()]
            get
            {
                return isDefault;
            }
        }

        public int HighestLevel
        {
            [DebuggerStepThrough()]
            get
            {
                return height;
            }
        }
    }

    internal class SelectedFontStyleCache : FontStyleCache
    {
        public SelectedFontStyleCache(Font font, IntPtr dc)
            : base(font, dc)
        {
        }

        protected override e CreateEntry(Font font)
        {
            return new MeasuredEntry(font, this.deviceContext);
        }

        protected override void OnEntrySelected(e font)
        {
            BinaryConverter.SelectObject(this.deviceContext, font.d);
        }

    }
}
