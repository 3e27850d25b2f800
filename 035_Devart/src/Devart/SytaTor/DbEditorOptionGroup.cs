/*
 * Registers two boolean editor options, AskCreateForeignKeyIndex and CanCreateForeignKeyIndex, and
 * both default to true.
 */
using Devart.Shell.Utils;

namespace Devart.SytaTor
{
	internal sealed class DbEditorOptionGroup : SimpleOptionGroup
	{
		public DbEditorOptionGroup()
		{
			AddOption("AskCreateForeignKeyIndex", true);
			AddOption("CanCreateForeignKeyIndex", true);
		}
	}
}
