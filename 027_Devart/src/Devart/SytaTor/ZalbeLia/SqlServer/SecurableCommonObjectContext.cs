/*
 * Code context offering tables, views, procedures, functions, table-valued functions, synonyms and
 * queues, with database and schema passed as a further base argument.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SecurableCommonObjectContext : CodeContext
	{
		public SecurableCommonObjectContext(CodeContexts name)
			: base(name, contextTypes, DeclarationType.Database | DeclarationType.Schema)
		{
		}

		private static Devart.Shell.Common.BitSet contextTypes = DeclarationType.Table | DeclarationType.View | DeclarationType.Procedure | DeclarationType.Function | DeclarationType.TableValuedFunction | DeclarationType.Synonym | DeclarationType.Queue;
	}
}
