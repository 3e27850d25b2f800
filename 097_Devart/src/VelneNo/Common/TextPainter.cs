/*
 * Tracks the current font, style, colors and string format for text drawing, and caches per-font
 * style data and brushes. The constructor builds a memory device context from the screen one and
 * selects a monospaced 10-point font handle into it for measuring. It then applies defaults
 * through the public setters. Font selection keys a FontStyleCache by name and size, so all styles
 * of one face and size share a single cache holding per-style entries. Each setter acts only when
 * the value changes and then calls a protected virtual hook. Here the hooks do nothing, the brush
 * factories return null and the cache factory returns a plain FontStyleCache.
 */
using System;
using System.Drawing;
using System.Collections;

namespace VelneNo.Common
{
    internal class TextPainter
    {
        /// <summary>
        /// Maps GetFontKey results to FontStyleCache instances.
        /// </summary>
        private Hashtable simpleFonts;
        /// <summary>
        /// Both color tables map a Color to whatever the matching brush factory returned.
        /// </summary>
        private Hashtable foregroundColors;
        private Hashtable backgroundColors;
        private FontStyleCache currentFont;
        /// <summary>
        /// Object that memoryDc held before hDefFont was selected; the finalizer puts it back.
        /// </summary>
        private IntPtr hOldFont;
        /// <summary>
        /// Handle from Font.ToHfont; disposing the managed Font does not release it, so the
        /// finalizer deletes it.
        /// </summary>
        private IntPtr hDefFont;
        /// <summary>
        /// Backs the Font property; OnStyleChanged also overwrites it with the current entry's c.
        /// </summary>
        private Font initFont;
        private FontStyle currFontStyle;
        private Color currForegroundColor = Color.Empty;
        private Color currBackgroundColor = Color.Empty;
        private Color outlineColor = Color.Empty;
        private StringFormat currStringFormat;
        /// <summary>
        /// Measuring context handed to every FontStyleCache made by CreateStyleCache.
        /// </summary>
        protected IntPtr memoryDc;
        /// <summary>
        /// Starts true, so the AutoMeasure assignment in the constructor's ApplyDefaults calls no
        /// hook.
        /// </summary>
        private bool autoMeasure = true;

        public TextPainter()
        {
            simpleFonts = new Hashtable();
            foregroundColors = new Hashtable();
            backgroundColors = new Hashtable();

            // Creating memory device context for calculating text width
            IntPtr screenDC = BinaryConverter.GetDC(IntPtr.Zero);
            // Used only to obtain hDefFont; the Font is disposed in the finally block while the
            // handle stays alive.
            Font defaultFont = new Font(FontFamily.GenericMonospace, 10);
            try
            {
                memoryDc = BinaryConverter.CreateCompatibleDC(screenDC);
                hDefFont = defaultFont.ToHfont();
                hOldFont = BinaryConverter.SelectObject(memoryDc, hDefFont);
            }
            finally
            {
                // The screen context is released whether or not creating the memory context
                // succeeded.
                BinaryConverter.ReleaseDC(IntPtr.Zero, screenDC);
                defaultFont.Dispose();
            }

            // Runs after memoryDc exists, because setting Font creates a FontStyleCache bound to
            // it.
            ApplyDefaults();
        }

        /// <summary>
        /// Empties the caches first. It then reselects hOldFont, so memoryDc no longer holds
        /// hDefFont when hDefFont is deleted, and destroys the memory context last.
        /// </summary>
        ~TextPainter()
        {
            ClearForegroundCache();
            ClearBackgroundCache();
            ClearStyleCaches();

            // Restoring original device context
            BinaryConverter.SelectObject(memoryDc, hOldFont);
            if (hDefFont != IntPtr.Zero)
            {
                BinaryConverter.DeleteObject(hDefFont);
            }

            // Destroying memory device context
            BinaryConverter.DeleteDC(memoryDc);
        }

        /// <summary>
        /// Assigns through the public setters so each change reaches its hook. Because the setters
        /// compare against the current value, Reset must clear the font and colors first for them
        /// to fire again.
        /// </summary>
        protected void ApplyDefaults()
        {
            // get default font
            Font = new Font(FontFamily.GenericMonospace, 10);

            // default paint/editor colors
            TextColor = EditorDefaults.WindowTextColor;
            BackColor = EditorDefaults.WindowBackground;

            // others
            OutlineColor = EditorDefaults.WindowTextColor;

            AutoMeasure = true;

            // Assigned straight to the field with the hook called by hand, bypassing the setter's
            // comparison. The format uses no trimming, measures trailing spaces and does not wrap.
            currStringFormat = StringFormat.GenericTypographic;
            currStringFormat.Trimming = StringTrimming.None;
            currStringFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
            OnStringFormatChanged(currStringFormat);
        }

        /// <summary>
        /// The order matters: caches and colors are cleared and initFont and currentFont are nulled
        /// before ApplyDefaults, so its setters see changes. AutoMeasure is not cleared, so its
        /// hook fires only if the value was false.
        /// </summary>
        public virtual void Reset()
        {
            ClearBackgroundCache();
            ClearForegroundCache();
            ResetColors();
            ClearStyleCaches();
            initFont = null;
            currentFont = null;

            ApplyDefaults();
        }

        /// <summary>
        /// Style is left out of the key. For example, bold and regular 10-point Courier New both
        /// give "Courier New|10" and share one FontStyleCache, which keeps separate entries per
        /// style.
        /// </summary>
        protected virtual object GetFontKey(Font font)
        {
            return font.Name + "|" + font.Size.ToString();
        }

        protected virtual void ClearBackgroundCache()
        {
            backgroundColors.Clear();
        }

        protected virtual void ClearForegroundCache()
        {
            foregroundColors.Clear();
        }

        protected virtual void ResetColors()
        {
            currBackgroundColor = Color.Empty;
            currForegroundColor = Color.Empty;
            outlineColor = Color.Empty;
        }

        protected virtual void ClearStyleCaches()
        {
            simpleFonts.Clear();
        }

        protected virtual object CreateBackgroundBrush(Color color)
        {
            return null;
        }

        protected virtual object CreateForegroundBrush(Color color)
        {
            return null;
        }

        protected virtual void OnTextColorChanged(Color color)
        {
        }

        protected virtual void OnStringFormatChanged(StringFormat format)
        {

        }

        protected virtual void OnOutlineColorChanged(Color color, bool refreshText)
        {
        }

        protected virtual void OnBackColorChanged(Color color, bool refreshText)
        {
        }

        protected virtual void OnAutoMeasureChanged(bool value)
        {
        }

        protected virtual FontStyleCache CreateStyleCache(Font font)
        {
            return new FontStyleCache(font, memoryDc);
        }

        /// <summary>
        /// A null font leaves everything unchanged. Otherwise the cache for the key is reused or
        /// created through CreateStyleCache. The entry chosen is the one for font.Style, which
        /// becomes CurrentStyleEntry.
        /// </summary>
        protected virtual void SelectFont(Font font, FontStyle currFontStyle)
        {
            if (font == null)
            {
                return;
            }
            initFont = font;
            this.currFontStyle = currFontStyle;

            object key = GetFontKey(font);
            // Reusing an existing cache keeps the style entries it already built for this key.
            currentFont = (FontStyleCache)simpleFonts[key];


            if (currentFont == null)
            {
                // Create Font Handler
                currentFont = CreateStyleCache(font);
                simpleFonts.Add(key, currentFont);
            }

            currentFont.GetEntry(font.Style);
        }

        /// <summary>
        /// Changes only the style within the current FontStyleCache. Afterwards Font returns the
        /// new entry's c, or null if there is no entry.
        /// </summary>
        protected virtual void OnStyleChanged(FontStyle font)
        {
            this.currFontStyle = font;
            currentFont.GetEntry(font);
            this.initFont = CurrentStyleEntry != null ? CurrentStyleEntry.c : null;
        }

        /// <summary>
        /// Fills the cache lazily from CreateForegroundBrush. A null result is stored but still
        /// reads as a miss, so with the base factory every call asks again.
        /// </summary>
        protected virtual object GetForegroundBrush(Color color)
        {
            object val = foregroundColors[color];
            if (val == null)
            {
                val = CreateForegroundBrush(color);
                foregroundColors[color] = val;
            }
            return val;
        }

        /// <summary>
        /// Same lookup as GetForegroundBrush, over backgroundColors and CreateBackgroundBrush.
        /// </summary>
        protected virtual object GetBackgroundBrush(Color color)
        {
            object val = backgroundColors[color];
            if (val == null)
            {
                val = CreateBackgroundBrush(color);
                backgroundColors[color] = val;
            }
            return val;
        }

        protected e CurrentStyleEntry
        {
            get
            {
                if (currentFont == null)
                {
                    return null;
                }

                return currentFont.CurrentEntry;
            }
        }

        protected Hashtable StyleCaches
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                return simpleFonts;
            }
        }

        protected Hashtable ForegroundCache
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                return foregroundColors;
            }
        }

        protected Hashtable BackgroundCache
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                return backgroundColors;
            }
        }

        public Font Font
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                return initFont;
            }
            [System.Diagnostics.DebuggerStepThrough()]
            set
            {
                if (initFont != value)
                {
                    initFont = value;

                    // Setting null stores null but leaves currentFont and its current entry in
                    // place.
                    if (initFont != null)
                    {
                        SelectFont(initFont, initFont.Style);
                    }
                }
            }
        }

        public FontStyle Style
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                return currFontStyle;
            }
            [System.Diagnostics.DebuggerStepThrough()]
            set
            {
                // OnStyleChanged dereferences currentFont, so a font must already be selected
                // before the style changes.
                if (currFontStyle != value)
                {
                    OnStyleChanged(value);
                }
            }
        }

        public Color TextColor
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                return currForegroundColor;
            }
            [System.Diagnostics.DebuggerStepThrough()]
            set
            {
                // Assigning the same color again calls no hook; the setters below follow the same
                // rule.
                if (currForegroundColor != value)
                {
                    currForegroundColor = value;

                    OnTextColorChanged(value);
                }
            }
        }

        public Color OutlineColor
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                return outlineColor;
            }
            [System.Diagnostics.DebuggerStepThrough()]
            set
            {
                if (outlineColor != value)
                {
                    outlineColor = value;

                    // The outline and back color hooks always receive true for refreshText.
                    OnOutlineColorChanged(outlineColor, true);
                }
            }
        }

        public Color BackColor
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                return currBackgroundColor;
            }
            [System.Diagnostics.DebuggerStepThrough()]
            set
            {
                if (currBackgroundColor != value)
                {
                    currBackgroundColor = value;

                    OnBackColorChanged(currBackgroundColor, true);
                }
            }
        }

        public bool AutoMeasure
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                return autoMeasure;
            }
            [System.Diagnostics.DebuggerStepThrough()]
            set
            {
                if (autoMeasure != value)
                {
                    autoMeasure = value;

                    OnAutoMeasureChanged(value);
                }
            }
        }

        public StringFormat StringFormat
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                return currStringFormat;
            }
            [System.Diagnostics.DebuggerStepThrough()]
            set
            {
                if (currStringFormat != value)
                {
                    currStringFormat = value;
                    OnStringFormatChanged(value);
                }
            }
        }

        /// <summary>
        /// True when the current entry's g is true and every style entry built for the current font
        /// key has the same egy() as that entry. Reads currentFont directly, so a font must be
        /// selected.
        /// </summary>
        public bool IsStyleReady
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                return currentFont.IsReady;
            }
        }

        public int LineHeight
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                // Zero until a font has been selected.
                if (CurrentStyleEntry == null)
                {
                    return 0;
                }
                return CurrentStyleEntry.egy();
            }
        }

        /// <summary>
        /// Largest f among the style entries of the current font key; reads currentFont directly.
        /// </summary>
        public int MaxStyleLevel
        {
            [System.Diagnostics.DebuggerStepThrough()]
            get
            {
                return currentFont.HighestLevel;
            }
        }
    }
}
