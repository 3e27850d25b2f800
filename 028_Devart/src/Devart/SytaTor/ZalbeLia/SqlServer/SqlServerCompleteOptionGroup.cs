/*
 * Option group holding one persisted flag, IncludeDefaultSchema, which is off by default.
 */
using Devart.Shell;
using Devart.Shell.TextEditor;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class SqlServerCompleteOptionGroup : ZalbeLiaOptionGroup
	{
		[Persistent]
		[System.ComponentModel.DefaultValue(false)]
		public bool IncludeDefaultSchema = false;
	}
}
