/*
 * Turns the statement editor on a tab page on or off. It expects the page's first child control to
 * be that editor.
 */
using System.Runtime.CompilerServices;
using DevExpress.XtraTab;

namespace QueryBuilderUi
{
	internal static class TabPageExtensions
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetEditorEnabled(this XtraTabPage page, bool enabled)
		{
			((Devart.SytaTor.QueryBuilder.StatementEditor)((System.Windows.Forms.Control)page).Controls[0]).Enabled = enabled;
		}
	}
}
