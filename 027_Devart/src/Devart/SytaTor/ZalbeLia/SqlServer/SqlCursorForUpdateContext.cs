/*
 * Code context listing aliases, columns, column keywords, tables, views, synonyms, table-valued
 * functions, schemas and databases, with table source as the last base argument.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlCursorForUpdateContext : CodeContext
	{
		public SqlCursorForUpdateContext(CodeContexts name)
			: base(name, DeclarationType.Alias | DeclarationType.Column | DeclarationType.ColumnKeyword | DeclarationType.Table | DeclarationType.View | DeclarationType.Synonym | DeclarationType.TableValuedFunction | DeclarationType.Schema | DeclarationType.Database, null, DeclarationType.TableSource)
		{
		}
	}
}
