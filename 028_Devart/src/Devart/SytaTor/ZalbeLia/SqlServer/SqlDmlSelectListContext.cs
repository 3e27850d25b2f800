/*
 * Select-list completion context that also offers schemas, linked servers and synonyms, adds
 * ColumnKeyword to the column kinds, and admits a declaration only if it passes both the column
 * filter and the base filter.
 */
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.SqlServer.Properties;
using Devart.Shell;

using Devart.SytaTor.DeclarationRepository;
using System.Drawing;
using Devart.Common;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	public class SqlDmlSelectListContext : DmlSelectListContext
	{
		public SqlDmlSelectListContext(string name)
			: base(name)
		{
			AddType(DeclarationType.Schema | DeclarationType.LinkedServer | DeclarationType.Synonym);
		}

		protected override BitSet GetColumns()
		{
			return base.GetColumns()
				| DeclarationType.ColumnKeyword;
		}

		public override bool DeclarationFilterPredicate(IDeclaration declaration, ISyntaxContext syntaxContext, Point position)
		{
			// The && short-circuits, so the base predicate never runs for declarations that
			// ColumnContext.FilterColumns rejects.
			return ColumnContext.FilterColumns(declaration, syntaxContext, position)
				&& base.DeclarationFilterPredicate(declaration, syntaxContext, position);
		}
	}
}
