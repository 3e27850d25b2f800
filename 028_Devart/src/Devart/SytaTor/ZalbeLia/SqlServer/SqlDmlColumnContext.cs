/*
 * Sets up a DML column context for INSERT statements. It adds CTEs, schemas, linked servers and
 * column keywords, and turns on column checking.
 */
using System.Runtime.CompilerServices;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class SqlDmlColumnContext : DmlColumnContext
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SqlDmlColumnContext(string name)
			: base(name)
		{
			base.AddType(DeclarationType.CteTable | DeclarationType.Schema | DeclarationType.LinkedServer | DeclarationType.ColumnKeyword);
			base.SetProperty("AllowCheckColumns", true);
			base.SetProperty("IsInsertStatement", true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
		{
			// A declaration must pass both filters. FilterColumns runs first, and because of the
			// short-circuit the base filter is skipped when FilterColumns rejects.
			return ColumnContext.FilterColumns(declaration, syntaxContext, position) && base.DeclarationFilterPredicate(declaration, syntaxContext, position);
		}
	}
}
