/*
 * Enables or disables a tab page's editor; the page's first control must be a StatementEditor, or
 * the cast throws.
 */
using System.CodeDom;
using System.Windows.Forms;
using DevExpress.XtraBars.Navigation;

namespace Devart.SytaTor.QueryBuilder
{
	internal static class TabNavigationPageExtensions
	{
		public static void SetEditorEnabled(this TabNavigationPage page, bool enabled)
		{
			((StatementEditor)page.Controls[0]).Enabled = enabled;
		}
	}
}
