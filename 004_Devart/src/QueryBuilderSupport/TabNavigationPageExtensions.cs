using DevExpress.XtraBars.Navigation;
using System.Windows.Forms;
using Devart.SytaTor.QueryBuilder;

namespace QueryBuilderSupport
{
	internal static class TabNavigationPageExtensions
	{
		/// <summary>
		/// Assumes each page's first child is the StatementEditor that CreateEditors added.
		/// </summary>
		public static void SetEditorEnabled(this TabNavigationPage page, bool enabled)
		{
			((StatementEditor)page.Controls[0]).Enabled = enabled;
		}
	}
}
