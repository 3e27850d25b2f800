/*
 * DML column context that adds CTE tables, schemas, linked servers, servers and column keywords,
 * and turns on column checks and the insert flag.
 */
using Devart.SytaTor.ZalbeLia.Core.Contexts;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlDmlColumnContext : DmlColumnContext
	{
		public SqlDmlColumnContext(CodeContexts name)
			: base(name)
		{
			AddType(DeclarationType.CteTable | DeclarationType.Schema | DeclarationType.LinkedServer | DeclarationType.Server | DeclarationType.ColumnKeyword);
			SetProperty("AllowCheckColumns", true);
			SetProperty("IsInsertStatement", true);
		}

		public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
		{
			// A declaration must pass both filters; FilterColumns runs first, so the base filter
			// is skipped when it fails.
			return ColumnContext.FilterColumns(declaration, syntaxContext, position) && base.DeclarationFilterPredicate(declaration, syntaxContext, position);
		}
	}
}
