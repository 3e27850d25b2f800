/*
 * DML target context adding CTE tables, schemas, synonyms and table-valued functions to the base
 * types.
 */
using Devart.SytaTor.ZalbeLia.Core.Contexts;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlDmlTargetLocalContext : DmlTargetContext
	{
		public SqlDmlTargetLocalContext(CodeContexts name)
			: base(name)
		{
			AddType(DeclarationType.CteTable | DeclarationType.Schema | DeclarationType.Synonym | DeclarationType.TableValuedFunction);
		}
	}
}
