/*
 * GridView subclass that overrides the factory for filter columns, so the view's filtering uses a
 * FilterColumns collection created for this view instead of the default one.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Filtering;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using App.Ui.Toolbars;
using System.Runtime.CompilerServices;
using App.Grid.Filtering;
using mhnIO1K2jUZOwJ1dcvn;
using eGkrUCKE4vYq8TYxgdN;
namespace App.Grid.Filtering
{
	internal class FilterableGridView : GridView
	{
		/// <summary>
		/// NoInlining stops the JIT from inlining this override into its callers.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override FilterColumnCollection CreateFilterColumnCollection()
		{
			return new FilterColumns(this);
		}
	}
}
