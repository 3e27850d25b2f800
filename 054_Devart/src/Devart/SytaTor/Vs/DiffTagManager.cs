/*
 * Keeps the diff tagger registered for each text view, and keeps the editor's "SytaTorDiff" marker
 * background in step with a highlight color. Text views register and unregister their taggers.
 * GetDiffTagger looks a tagger up and, on its first call, writes the color into the Fonts and
 * Colors settings through DTE. A translucent highlight is first blended over the Plain Text
 * background, so the stored color is opaque.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using EnvDTE;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.Vs;
using EnvDTE80;
using Microsoft.VisualStudio.Text.Editor;

namespace Devart.SytaTor.Vs {

	internal class DiffTagManager : IDiffTagManager {
		/// <summary>
		/// Maps each text view to its tagger; entries are added by Register and removed by
		/// Unregister.
		/// </summary>
		private readonly WeakRefDictionary<ITextView, IDiffTagger> taggers = new WeakRefDictionary<ITextView, IDiffTagger>();
		/// <summary>
		/// Set by EnsureInitialized before the first update, and again by UpdateMarkerColor once
		/// the Plain Text item is found; until then SetHighlightColor only stores the color.
		/// </summary>
		private bool initialized;
		/// <summary>
		/// The three-component FromArgb gives alpha 255, so this default is used unblended; its
		/// Win32 value is 0xFFF0BE.
		/// </summary>
		private Color highlightColor = Color.FromArgb(190, 240, 255);
		/// <summary>
		/// Blocks a nested UpdateMarkerColor while one is running; the finally clears it even if a
		/// settings lookup throws.
		/// </summary>
		private bool updating;
		public void SetHighlightColor(Color color) {
			this.highlightColor = color;
			if (this.initialized) {
				this.UpdateMarkerColor();
			}
		}

		public void Register(ITextView textView, IDiffTagger tagger) {
			this.taggers.Add(textView, tagger);
		}

		public void Unregister(ITextView textView) {
			this.taggers.Remove(textView);
		}

		/// <summary>
		/// Returns null for anything that is not an ITextView, and then does not initialize.
		/// </summary>
		public IDiffTagger GetDiffTagger(object view) {
			ITextView textView = view as ITextView;
			if (textView == null) {
				return null;
			}
			EnsureInitialized();
			return this.taggers.GetValue(textView);
		}

		private void UpdateMarkerColor() {
			if (!this.updating) {
				this.updating = true;
				try {
					EnvDTE.Property prop = (((IServiceProvider)ServiceManager.Globals[ToolConstants.ServiceProviderKey]).GetService(typeof(_DTE)) as DTE2)["FontsAndColors", "TextEditor"].Item("FontsAndColorsItems");
					if (prop != null) {
						FontsAndColorsItems fontsAndColorsItems = prop.Object as FontsAndColorsItems;
						if (fontsAndColorsItems != null) {
							ColorableItems item = fontsAndColorsItems.Item("MarkerFormatDefinition/SytaTorDiff");
							if (item != null) {
								Color bgColor = SystemColors.Window;
								ColorableItems plainTextItems = fontsAndColorsItems.Item("Plain Text");
								if (plainTextItems != null) {
									this.initialized = true;
									bgColor = ColorTranslator.FromWin32((int)plainTextItems.Background);
								}
								// Blending happens only when alpha is below 255, over the Plain
								// Text background, or over the window color if that item is
								// missing.
								uint integer = (uint)(ColorTranslator.ToWin32(highlightColor.A < 255 ? BlendColors(bgColor, this.highlightColor) : this.highlightColor));
								// Writes the setting only when the value differs from the stored
								// one.
								if (item.Background != integer) {
									item.Background = integer;
								}
							}
						}
					}
				} finally {
					this.updating = false;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		private static Color BlendColors(Color background, Color foreground) {
			return ColorProvider.AlphaBlend(background, foreground);
		}

		private void EnsureInitialized() {
			if (!this.initialized) {
				this.initialized = true;
				this.UpdateMarkerColor();
			}
		}
	}
}
