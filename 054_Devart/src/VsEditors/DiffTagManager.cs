/*
 * Keeps a map from text views to their diff taggers and writes a diff highlight color into the
 * Visual Studio Fonts and Colors entry "MarkerFormatDefinition/SytaTorDiff". Taggers register and
 * unregister themselves by view, and GetDiffTagger looks one up, applying the color once on the
 * first lookup. SetDiffColor stores the new color but reapplies it only after that first
 * application has run. A color with alpha below 255 is blended against the editor's plain-text
 * background before being written.
 */
using System.Drawing;
using System.Runtime.CompilerServices;
using Devart.Common;
using Devart.SytaTor.Vs;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.Vs;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.Text.Editor;

namespace VsEditors
{
    internal class DiffTagManager : IDiffTagManager
    {
        /// <summary>
        /// Set before the first application, so SetDiffColor reapplies immediately only once a
        /// lookup or a successful plain-text read has happened.
        /// </summary>
        private bool initialized;
        private readonly WeakRefDictionary<ITextView, IDiffTagger> taggers = new WeakRefDictionary<ITextView, IDiffTagger>();
        /// <summary>
        /// Color.FromArgb with three components gives alpha 255, so this default is written
        /// unblended until a translucent color is set.
        /// </summary>
        private Color diffColor = Color.FromArgb(190, 240, 255);
        /// <summary>
        /// Reentrancy guard for ApplyDiffColor, cleared in the finally block so an exception cannot
        /// leave it stuck.
        /// </summary>
        private bool updating;

        public void SetDiffColor(Color color)
        {
            this.diffColor = color;
            if (!this.initialized)
                return;
            this.ApplyDiffColor();
        }

        public void Register(ITextView view, IDiffTagger tagger) => this.taggers.Add(view, tagger);

        public void Unregister(ITextView view) => this.taggers.Remove(view);

        public IDiffTagger GetDiffTagger(object view)
        {
            if (!(view is ITextView key))
                return (IDiffTagger)null;
            this.EnsureDiffColorApplied();
            return this.taggers.GetValue(key);
        }

        private void ApplyDiffColor()
        {
            if (this.updating)
                return;
            this.updating = true;
            try
            {
                DTE serviceProvider = ((IVsServiceProvider)ServiceManager.Globals[VsGlobals.ServiceProvider]).GetService(typeof(_DTE)) as DTE;
                // Without the FontsAndColorsItems property or the diff marker entry, nothing is
                // written.
                if (!(serviceProvider.Properties["FontsAndColors", "TextEditor"].Item((object)"FontsAndColorsItems") is Property property) || !(property.Object is FontsAndColorsItems object2))
                    return;
                ColorableItems colorableItems = object2.Item((object)"MarkerFormatDefinition/SytaTorDiff");
                if (colorableItems == null)
                    return;
                // Falls back to the system window color when no "Plain Text" entry exists.
                Color color1 = SystemColors.Window;
                ColorableItems item = object2.Item((object)"Plain Text");
                if (item != null)
                {
                    this.initialized = true;
                    color1 = ColorTranslator.FromWin32((int)item.Background);
                }
                Color color2 = this.diffColor;
                // Only translucent colors are blended: AlphaBlend gets the editor background as
                // source and the diff color as destination.
                Color c = this.diffColor.A < byte.MaxValue ? AlphaBlend(color1, color2) : color2;
                uint win32 = (uint)ColorTranslator.ToWin32(c);
                // Skips the write when the stored background already equals the computed Win32
                // color.
                if ((int)colorableItems.Background == (int)win32)
                    return;
                colorableItems.Background = win32;
            }
            finally
            {
                this.updating = false;
            }
        }

        /// <summary>
        /// Kept as a separate call that is neither inlined nor optimized.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
        private static Color AlphaBlend(Color clrSource, Color clrDest) => ColorProvider.AlphaBlend(clrSource, clrDest);

        /// <summary>
        /// The flag is set before applying, so later lookups never retry, even when the apply
        /// returned early.
        /// </summary>
        private void EnsureDiffColorApplied()
        {
            if (this.initialized)
                return;
            this.initialized = true;
            this.ApplyDiffColor();
        }
    }
}
