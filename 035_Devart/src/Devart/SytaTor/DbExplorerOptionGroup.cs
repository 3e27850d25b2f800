/*
 * Registers four explorer options: ShowColumnDetails starts off, both default-action options start
 * as the string OpenObjectEditor, and ActiveConnection is a string option.
 */
using Devart.Shell.Utils;

namespace Devart.SytaTor
{
	internal sealed class DbExplorerOptionGroup : SimpleOptionGroup
	{
		public DbExplorerOptionGroup()
		{
			AddOption("ShowColumnDetails", false);
			AddOption("TableViewDefaultAction", "OpenObjectEditor");
			AddOption("ProcedureFunctionDefaultAction", "OpenObjectEditor");
            AddOption("ActiveConnection", string.Empty);
		}
	}
}
