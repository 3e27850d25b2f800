using System.ComponentModel;
using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Editor
{
    /// <summary>
    /// Line style of an editor.
    /// </summary>
    internal class LineStyle : LineStyleBase,
                       ILineStyle
	{
		#region Substance
		// Newly created instances belong to an editor
		private EditorHost2 tab;
		// defaults
		private Color lineColor = Defaults.MarkerColor;

		#endregion Substance

		#region Construction
		/// <summary>
		/// Creates a new line style
		/// </summary>
		public LineStyle(EditorHost2 tabbedEditControl)
		{
			tab = tabbedEditControl;
		}
		#endregion Construction

		#region Interface
		/// <summary>
		/// True if the document accepts the specified word
		/// </summary>
		public bool ValidateName(string keyword)
		{
			// With no editor attached every word is accepted.
			if (tab == null)
				return true;
			else
				return tab.GetDocument().CheckWord(keyword);
		}

		/// <summary>
		/// Replaces the instance with another one.
		/// </summary>
		public void CopyFrom(LineStyleBase with)
		{
			Underlined(with.Underlined());
			LineColor(with.LineColor());
		}

		public virtual void ResetLineColor()
		{
			LineColor(Defaults.MarkerColor);
		}

		public virtual void ResetUnderlined()
		{
            Underlined(false);
		}

        /// <summary>
        /// True, if LineColor is different from the default value.
        /// </summary>
        public bool HasLineColor()
        {
            return lineColor != Defaults.MarkerColor;
        }
        #endregion Interface

        #region Properties
        // Newly created instances belong to an editor
        [System.Runtime.CompilerServices.SpecialName]
        public bool Underlined()
		{
			// Underlining is read from the document's spell check mode; with no editor it reads as
			// false.
			if (tab == null)
				return false;
			else
				return tab.GetDocument().GetSpellCheckMode();
		}
        [System.Runtime.CompilerServices.SpecialName]
        public void Underlined(bool value)
		{
			if (tab != null)
				tab.GetDocument().SetSpellCheckMode(value);
		}

        /// <summary>
        /// Adds a line change handler.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void AddLineChanged(LineChangedHandler e)
        {
            if (tab != null)
                tab.GetDocument().AddChangeHandler(e);
        }

        /// <summary>
        /// Removes a line change handler.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void RemoveLineChanged(LineChangedHandler e)
        {
            if (tab != null)
                tab.GetDocument().RemoveChangeHandler(e);
        }

		[System.Runtime.CompilerServices.SpecialName]
		public System.Drawing.Color LineColor()
		{
			return lineColor;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void LineColor(System.Drawing.Color value)
		{
			if (lineColor != value)
			{
				lineColor = value;
				// This condition is true whenever an editor is attached; the repaint also runs
				// when underlining is off.
				if (Underlined() || null != tab)
					((PaintSurface) tab).Invalidate();
			}
		}
		#endregion Properties

        #region Snapshot

        [System.Runtime.CompilerServices.SpecialName]
        public object CreateSnapshot()
        {
            return new ScrollSettings(this);
        }
        #endregion
        #region Restore
        [System.Runtime.CompilerServices.SpecialName]
        public void RestoreSnapshot(object O)
        {
            ((ScrollSettings)O).Attach(this);
        }
        #endregion

    }
}
