/*
 * Code context whose declaration types come from the caller, with database, schema and table as
 * owner kinds, table as the last base argument, and the AnalyzeReference property turned off.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class AlterTableObjectContext : CodeContext
	{
		public AlterTableObjectContext(CodeContexts name, BitSet types)
			: base(name, types, ownerTypes, DeclarationType.Table)
		{
			SetProperty("AnalyzeReference", false);
		}

		private static BitSet ownerTypes = DeclarationType.Database | DeclarationType.Schema | DeclarationType.Table;
	}
}
