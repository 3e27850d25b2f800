/*
 * Tab page that holds one grid editor, kept as its first and only child control.
 */
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTab;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
	//***************************************************************************************
	// class GridTabPage
	//***************************************************************************************
    
	internal class GridTabPage : DevExpress.XtraTab.XtraTabPage
	{
		public GridTabPage()
			: base()
		{
		}

		public IGridEditor Editor
		{
			// Returns null when the page has no children, or when the first child does not
			// implement IGridEditor.
			get
			{
				if (this.Controls.Count == 0)
					return null;
				return this.Controls[0] as IGridEditor;
			}
			set
			{
				// Setting the same editor again does nothing; any other value replaces all child
				// controls and must be a Control, or the cast throws.
				if (value != this.Editor)
				{
					this.Controls.Clear();
					this.Controls.Add((System.Windows.Forms.Control)value);
				}
			}
		}
	}
}
