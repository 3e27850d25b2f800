/*
 * Extends the generic DML target context with CTE tables, schemas, synonyms and table-valued
 * functions; SqlDmlTargetContext derives from it.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class SqlDmlTargetLocalContext : DmlTargetContext
	{
		public SqlDmlTargetLocalContext(string name)
			: base(name)
		{
			this.AddType(DeclarationType.CteTable | DeclarationType.Schema | DeclarationType.Synonym | DeclarationType.TableValuedFunction);
		}
	}
}
