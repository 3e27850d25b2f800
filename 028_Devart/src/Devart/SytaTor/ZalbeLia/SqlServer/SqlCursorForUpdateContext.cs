/*
 * Context listing aliases, columns, column keywords, tables, views, synonyms, table-valued
 * functions, schemas and databases. The base gets null as its second set and TableSource as its
 * third.
 */
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    public class SqlCursorForUpdateContext : CodeContext
    {
        public SqlCursorForUpdateContext(string name)
            : base(name, DeclarationType.Alias | DeclarationType.Column | DeclarationType.ColumnKeyword |
                DeclarationType.Table | DeclarationType.View | DeclarationType.Synonym | DeclarationType.TableValuedFunction |
                DeclarationType.Schema | DeclarationType.Database, null, DeclarationType.TableSource)
        {
        }
    }
}
