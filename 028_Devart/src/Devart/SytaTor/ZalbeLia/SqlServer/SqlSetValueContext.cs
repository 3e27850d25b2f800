/*
 * Sets up a context for values in SET clauses. It adds CTEs, schemas, synonyms and linked servers,
 * and groups columns by table.
 */
using System.Drawing;
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class SqlSetValueContext : SetValueContext
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SqlSetValueContext(string name)
			: base(name)
		{
			base.AddType(DeclarationType.CteTable | DeclarationType.Schema | DeclarationType.Synonym | DeclarationType.LinkedServer);
			base.SetProperty("GroupColumnsByTables", true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
		{
			// FilterColumns fully replaces the base filter here; SetValueContext's own predicate
			// is never called.
			return ColumnContext.FilterColumns(declaration, syntaxContext, position);
		}
	}
}
