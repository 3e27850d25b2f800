/*
 * Context built from three sets: the caller's declaration types, a fixed Database, Schema and
 * Table set, and Table alone. Reference analysis is switched off.
 */
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class AlterTableObjectContext : CodeContext
	{
		private static BitSet types = DeclarationType.Database | DeclarationType.Schema | DeclarationType.Table;

		/// <summary>
		/// The parameter named types hides the static field, so the base call qualifies the field
		/// with the class name.
		/// </summary>
		public AlterTableObjectContext(string name, BitSet types) : base(name, types, AlterTableObjectContext.types, DeclarationType.Table)
		{
			this.SetProperty(SqlContextProps.AnalyzeReference, false);
		}
	}
}
