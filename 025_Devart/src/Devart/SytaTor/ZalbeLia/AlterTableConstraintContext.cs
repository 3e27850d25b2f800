/*
 * Code context for constraints in ALTER TABLE, with Table and Database owner types and
 * AnalyzeReference set to false.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	public class AlterTableConstraintContext : CodeContext
	{
		public AlterTableConstraintContext(string name)
			: base(name, DeclarationType.Constraint, DeclarationType.Table | DeclarationType.Database, DeclarationType.Table)
		{
			SetProperty("AnalyzeReference", false );
		}
	}
}
