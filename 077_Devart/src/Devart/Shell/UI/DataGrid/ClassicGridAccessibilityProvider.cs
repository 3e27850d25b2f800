/*
 * Exposes a GridView to DevExpress accessibility by wrapping the view given at construction in a
 * ClassicGridAccessible.
 */
using DevExpress.Accessibility;
using DevExpress.XtraGrid.Views.Grid;
using Devart.Shell.UI.Accessibility.Interfaces;

namespace Devart.Shell.UI.DataGrid
{
	internal class ClassicGridAccessibilityProvider : IDxAcessibilityProvider
	{
		private readonly GridView gridView;

		public ClassicGridAccessibilityProvider(GridView gridView)
		{
			this.gridView = gridView;
		}

		/// <summary>
		/// A new wrapper is built on every call; none is cached.
		/// </summary>
		public BaseAccessible CreateDxAccessible()
		{
			return new ClassicGridAccessible(gridView);
		}
	}
}
