/*
 * Maps text views to diff taggers and applies one diff colour to the text editor's Fonts and
 * Colors settings. The colour is not written when the class is built. The first GetDiffTagger call
 * for a text view applies it. After that, SetDiffColor applies each new colour at once.
 * UpdateDiffColor reaches the editor settings through DTE. A colour with partial alpha is first
 * blended over the Plain Text background.
 */
using Devart.Common;
using Devart.Shell;
using Microsoft.VisualStudio.Text.Editor;
using Devart.Shell.Compare;
using EnvDTE;
using EnvDTE80;
using System;
using Devart.Shell.Vs;

namespace yH {
    /// <summary>
    /// Keeps one diff tagger per text view and pushes the diff highlight colour into the text
    /// editor's "MarkerFormatDefinition/SytaTorDiff" colour item.
    /// </summary>
    internal class DiffTagManager : IDiffTagManager {
        /// <summary>
        /// Becomes true in EnsureColorsInitialized, or in UpdateDiffColor when the Plain Text item
        /// is found. Until then, SetDiffColor only stores the colour.
        /// </summary>
        private bool colorsInitialized;
        /// <summary>
        /// Stops a second UpdateDiffColor from running while one is already running. The finally
        /// block clears it even if a DTE call throws.
        /// </summary>
        private bool updatingColors;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetDiffColor(System.Drawing.Color color) {
            // The colour is always stored. Before initialization, the first GetDiffTagger call
            // applies it.
            diffColor = color;
            if (colorsInitialized) {
                UpdateDiffColor();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddTagger(ITextView view, IDiffTagger tagger) {
            taggers.Add(view, tagger);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveTagger(ITextView view) {
            taggers.Remove(view);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IDiffTagger GetDiffTagger(object view) {
            // If the argument is not an ITextView, the method returns null and the colour settings
            // are left alone.
            ITextView textView = view as ITextView;
            if (textView == null) {
                return null;
            }
            // Runs before the lookup, so the first tagger request from any view writes the diff
            // colour into the editor settings.
            EnsureColorsInitialized();
            return taggers.GetValue(textView);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateDiffColor() {
            if (!updatingColors) {
                updatingColors = true;
                try {
                    // Goes from the global service provider to DTE2, then to the TextEditor page
                    // of FontsAndColors. Each later step tests for null and quietly skips what is
                    // missing.
                    Property property = (((IServiceProvider) (IVsServiceProvider) ServiceManager.Globals[h8.v8]).GetService(typeof(_DTE)) as DTE2).Properties["FontsAndColors", "TextEditor"].Item("FontsAndColorsItems");
                    if (property != null) {
                        FontsAndColorsItems fontsAndColors = property.Object as FontsAndColorsItems;
                        if (fontsAndColors != null) {
                            ColorableItems diffItem = fontsAndColors.Item("MarkerFormatDefinition/SytaTorDiff");
                            if (diffItem != null) {
                                // SystemColors.Window is the fallback backdrop for blending when
                                // there is no Plain Text item.
                                System.Drawing.Color background = System.Drawing.SystemColors.Window;
                                ColorableItems plainTextItem = fontsAndColors.Item("Plain Text");
                                if (plainTextItem != null) {
                                    colorsInitialized = true;
                                    background = System.Drawing.ColorTranslator.FromWin32((int) plainTextItem.Background);
                                }
                                // Only colours with alpha below 255 are blended over the
                                // background. The default colour (190, 240, 255) is opaque, so it
                                // is used as is. The result is converted to a Win32 colour value.
                                uint colorValue = (uint) System.Drawing.ColorTranslator.ToWin32(((int) diffColor.A < 255) ? BlendColors(background, diffColor) : diffColor);
                                // The property is written only when the value differs, so a repeat
                                // call with the same colour changes nothing.
                                if (diffItem.Background != colorValue) {
                                    diffItem.Background = colorValue;
                                }
                            }
                        }
                    }
                } finally {
                    updatingColors = false;
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining | System.Runtime.CompilerServices.MethodImplOptions.NoOptimization)]
        private static System.Drawing.Color BlendColors(System.Drawing.Color background, System.Drawing.Color foreground) {
            return ColorProvider.AlphaBlend(background, foreground);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void EnsureColorsInitialized() {
            if (!colorsInitialized) {
                // The flag is set before the update. If the update throws or finds no items, later
                // lookups do not try again.
                colorsInitialized = true;
                UpdateDiffColor();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DiffTagManager() {
        }

        /// <summary>
        /// Holds one tagger per text view. AddTagger and RemoveTagger maintain it, and
        /// GetDiffTagger reads it.
        /// </summary>
        private readonly WeakRefDictionary<ITextView, IDiffTagger> taggers = new WeakRefDictionary<ITextView, IDiffTagger>();
        /// <summary>
        /// The default alpha is 255, so this colour skips BlendColors.
        /// </summary>
        private System.Drawing.Color diffColor = System.Drawing.Color.FromArgb(190, 240, 255);
    }
}
