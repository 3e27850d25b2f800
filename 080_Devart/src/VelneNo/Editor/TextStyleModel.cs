using System.Drawing;
using VelneNo.Common;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	/// <summary>
	/// Text style of an editor.
	/// </summary>
	internal partial class TextStyleModel : TextStyleBase, ITextStyle
	{
		#region Substance
		// Newly created instances belong to an editor
		private EditorHost2 tab;
		// defaults
		private bool highlighted;
		/// <summary>
		/// Only these three colors and the font style, plus the highlight flag, live in this
		/// object; brackets and bracket mode are read from the editor's document.
		/// </summary>
		private Color foreColor = Defaults.TextColor;
		private Color backColor = Defaults.NoColor;
		private FontStyle fontStyle = Defaults.BoldStyle;
		#endregion

		#region Construction
		/// <summary>
		/// Create a new instance for the given editor
		/// </summary>
		public TextStyleModel(EditorHost2 eventTarget)
		{
			tab = eventTarget;
		}
		#endregion

		#region Interface
		/// <summary>
		/// Invalidates the editor when a style element is changed.
		/// </summary>
		protected void RequestRedraw()
		{
			// A style change repaints the editor only while the bracket mode is not None and an
			// editor is attached.
			if (FillStyle() != PenStyle.None)
			{
				if (tab != null)
					((PaintSurface) tab).Invalidate();
			}
		}

		/// <summary>
		/// Compares two character arrays.
		/// </summary>
		protected bool AreSameChars(char[] arr1, char[] arr2)
		{
			// Arrays of different length differ; otherwise the loop stops at the first differing
			// character. Both arrays must be non-null.
			bool ret = (arr1.Length == arr2.Length);
			if (ret)
			{
				for (int i=0; i<arr1.Length; i++)
				{
					ret = arr1[i] == arr2[i];
					if (false == ret)
						break;
				}
			}
			return ret;
		}

		/// <summary>
		/// Replaces the instance with another one.
		/// </summary>
		public void CopyFrom(TextStyleBase with)
		{
			// Each setter repaints only when its value changes, so copying an equal style causes
			// no redraw.
			ForeColor(with.ForeColor());
			BackColor(with.BackColor());
			FontStyle(with.FontStyle());
			Text(with.Text());
			Placeholder(with.Placeholder());
			FillStyle(with.FillStyle());
			IsHighlighted(with.IsHighlighted());
		}

		/// <summary>
		/// Sets the FillStyle to the default
		/// </summary>
		public virtual void ResetFillStyle()
		{
			FillStyle(PenStyle.None);
		}

		/// <summary>
		/// Sets the Placeholder to the default
		/// </summary>
		public virtual void ResetPlaceholder()
		{
			Placeholder(Defaults.CloseBrackets);
		}

		/// <summary>
		/// Sets the Text to the default
		/// </summary>
		public virtual void ResetText()
		{
			Text(Defaults.OpenBrackets);
		}

		/// <summary>
		/// Sets the ForeColor to the default for this instance
		/// </summary>
		public virtual void ResetForeColor()
		{
			ForeColor(Defaults.TextColor);
		}

		/// <summary>
		/// Sets the BackColor to the default for this instance
		/// </summary>
		public virtual void ResetBackColor()
		{
			BackColor(Defaults.NoColor);
		}

		public virtual void ResetIsHighlighted()
		{
            IsHighlighted(false);
		}

		/// <summary>
		/// Sets the FontStyle to the default for this instance
		/// </summary>
		public virtual void ResetFontStyle()
		{
			FontStyle(Defaults.BoldStyle);
		}

		/// <summary>
		/// True, if ForeColor is different from the default value.
		/// </summary>
		public bool HasForeColor()
		{
			return foreColor != Defaults.TextColor;
		}
        /// <summary>
        /// True, if BackColor is different from the default value.
        /// </summary>
        public bool HasBackColor()
        {
            return backColor != Defaults.NoColor;
        }

        /// <summary>
        /// True, if FontStyle is different from the default value.
        /// </summary>
        public bool HasFontStyle()
        {
            return fontStyle != Defaults.BoldStyle;
        }
        /// <summary>
        /// True, if Text is different from the default value.
        /// </summary>
        public bool HasCustomText()
        {
            // Custom brackets are reported only while the editor's document uses its defaults;
            // otherwise this always returns false.
            if (tab != null && ((SyntaxEditor) tab).IsDocumentDefault())
                return !(AreSameChars(Text(), Defaults.OpenBrackets));
            else
                return false;
        }

        /// <summary>
        /// True, if Placeholder is different from the default value.
        /// </summary>
        public bool HasCustomPlaceholder()
        {
            if (tab != null && ((SyntaxEditor) tab).IsDocumentDefault())
                return !(AreSameChars(Placeholder(), Defaults.CloseBrackets));
            else
                return false;
        }

		public bool TryHitTest(ref System.Drawing.Point outPos)
		{
			if (tab == null)
				return false;
			else
				return tab.GetDocument().TryGetSymbolAt(ref outPos);
		}

		public bool TryHitTestXY(ref int outLine, ref int outCol)
		{
			if (tab == null)
				return false;
			else
				return tab.GetDocument().TryGetSymbolAtCoords(ref outLine, ref outCol);
		}

		public bool TryGetLocation(ref System.Drawing.Point outPos)
		{
			if (tab == null)
				return false;
			else
				return tab.GetDocument().TryGetWordAt(ref outPos);
		}

		public bool TryGetLocationXY(ref int outLine, ref int outCol)
		{
			if (tab == null)
				return false;
			else
				return tab.GetDocument().TryGetWordAtCoords(ref outLine, ref outCol);
		}

		public void SetRegions(System.Drawing.Rectangle[] damages)
		{
			if (tab != null)
				tab.GetDocument().SetHighlightRects(damages);
		}

		public void ClearRegions()
		{
			if (tab != null)
				tab.GetDocument().ResetSelection();
		}
		#endregion

		#region Properties
		// Properties
		/// <summary>
		/// Gets the opening brackets <c>char[]</c>
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public char[] Text()
		{
			// With no editor attached the getter returns null.
			if (tab == null)
				return null;
			else
				return tab.GetDocument().GetOpenBrackets();
		}

		/// <summary>
		/// Sets the opening brackets <c>char[]</c>
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void Text(char[] value)
		{
			if (tab != null)
				tab.GetDocument().SetOpenBrackets(value);
		}

		/// <summary>
		/// Gets the closing brackets <c>char[]</c>
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public char[] Placeholder()
		{
			if (tab == null)
				return null;
			else
				return tab.GetDocument().GetCloseBrackets();
		}

		/// <summary>
		/// Sets the closing brackets <c>char[]</c>
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void Placeholder(char[] value)
		{
			if (tab != null)
				tab.GetDocument().SetCloseBrackets(value);
		}

		/// <summary>
		/// Gets the bracket mode.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public PenStyle FillStyle()
		{
			// With no editor attached the bracket mode reads as None, which also keeps
			// RequestRedraw from repainting.
			if (tab == null)
				return PenStyle.None;
			else
				return tab.GetDocument().GetBracketMode();
		}

		/// <summary>
		/// Sets the bracket mode.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void FillStyle(PenStyle value)
		{
			if (tab != null)
				tab.GetDocument().SetBracketMode(value);
		}

		/// <summary>
		/// Gets the ForeColor.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public System.Drawing.Color ForeColor()
		{
			return foreColor;
		}

		/// <summary>
		/// Sets the ForeColor.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void ForeColor(System.Drawing.Color value)
		{
			// Only a real change stores the value and asks for a repaint.
			if (foreColor != value)
			{
				foreColor = value;
				RequestRedraw();
			}
		}

		/// <summary>
		/// Gets the BackColor.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public System.Drawing.Color BackColor()
		{
			return backColor;
		}

		/// <summary>
		/// Sets the BackColor.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void BackColor(System.Drawing.Color value)
		{
			if (backColor != value)
			{
				backColor = value;
				RequestRedraw();
			}
		}

        [System.Runtime.CompilerServices.SpecialName]
        public bool IsHighlighted()
        {
            return highlighted;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void IsHighlighted(bool value)
        {
            if (highlighted != value)
            {
                highlighted = value;
                RequestRedraw();
            }
        }

		[System.Runtime.CompilerServices.SpecialName]
		public FontStyle FontStyle()
		{
			return fontStyle;
		}

		/// <summary>
		/// Sets the FontStyle.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void FontStyle(FontStyle value)
		{
			if (fontStyle != value)
			{
				fontStyle = value;
				RequestRedraw();
			}
		}
		#endregion

		#region Snapshot

		[System.Runtime.CompilerServices.SpecialName]
		public object CreateSnapshot()
		{
			// The snapshot holds this style and reads it live until LoadFromOwner copies its
			// values.
			return new StyleSnapshot(this);
		}
		#endregion
        #region Restore
        [System.Runtime.CompilerServices.SpecialName]
        public void RestoreSnapshot(object O)
        {
            ((StyleSnapshot)O).AttachTo(this);
        }
        #endregion
    }
}
