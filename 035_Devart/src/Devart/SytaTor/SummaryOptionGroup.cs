/*
 * Registers three options: paginal mode on, a page length of 1000, and Grid as the initial editor
 * mode.
 */
using Devart.Shell.Utils;

namespace Devart.SytaTor
{
	internal sealed class SummaryOptionGroup : SimpleOptionGroup
	{
		public SummaryOptionGroup()
		{
			AddOption("PaginalMode", true);
			AddOption("PageLength", 1000);
			AddOption("InitialEditorMode", DataEditorInitialMode.Grid);
		}
	}
}
