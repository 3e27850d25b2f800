/*
 * Extends DefaultValueContext by adding columns, cursors, cursor variables and parameters, tables,
 * views, table-valued functions and CLR data types to its offered types.
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia;
    using Devart.SytaTor.ZalbeLia.Core.Contexts;

    internal class DefaultValueFullContext : DefaultValueContext
    {
        public DefaultValueFullContext(CodeContexts id)
            : base(id)
        {
            this.AddType(DeclarationType.Column | DeclarationType.Cursor | DeclarationType.CursorVariable | DeclarationType.CursorParameter | DeclarationType.Table | DeclarationType.View | DeclarationType.TableValuedFunction | DeclarationType.ClrDataType);
        }
    }
}
