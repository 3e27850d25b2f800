using Devart.Shell.Common;

namespace Devart.Shell
{
	/// <summary>
	/// 	This class has no members
	/// </summary>
	[OutputPane(Id = "General", Name = "OutputControlPaneGeneral", Resource = typeof(ShellSR), Order = 0, CanContainErrors = true, Image = CommandImages.OutputGeneralPanelImage, ShowTime = true)]
	class GeneralOutputPane
	{
		/// <summary>
		/// The pane is described only by the OutputPane attribute on this class.
		/// </summary>
		public GeneralOutputPane()
		{
		}
	}
}
