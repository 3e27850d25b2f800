/*
 * Event data holding a single flag, fixed at construction and read-only afterwards, that tells a
 * refresh handler whether the selection changed.
 */
namespace Devart.SytaTor.Controls
{
	public class RefreshEventArgs : System.EventArgs
	{
		private bool selectedChanged;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public RefreshEventArgs(bool selectedChanged)
		{
			this.selectedChanged = selectedChanged;
		}

		public bool SelectedChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return selectedChanged;
			}
		}
	}
}
