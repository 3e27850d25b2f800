/*
 * TableColumnContext offers columns with Table|Database and Table as the extra masks.
 * TableColumnExpressionContext keeps everything ExpressionContext adds and also offers columns and
 * tables with those same two masks.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Core.Contexts
{
    public class TableColumnContext : CodeContext
    {
        public TableColumnContext(CodeContexts id)
            : base(id, DeclarationType.Column, DeclarationType.Table | DeclarationType.Database,
                    DeclarationType.Table)
        {
        }
    }

    public class TableColumnExpressionContext : ExpressionContext
    {
        public TableColumnExpressionContext(CodeContexts id) : base(id)
        {
            AddType(DeclarationType.Column | DeclarationType.Table,
                    DeclarationType.Table | DeclarationType.Database,
                    DeclarationType.Table);
        }
    }
}
