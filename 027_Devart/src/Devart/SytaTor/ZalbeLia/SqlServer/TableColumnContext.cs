/*
 * Sets up a CodeContext that offers columns. Its second type set is tables, views, schemas and
 * databases, and its third is tables and views.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  internal class TableColumnContext : CodeContext
  {
    public TableColumnContext(CodeContexts cc)
      : base(cc, DeclarationType.Column, DeclarationType.Table | DeclarationType.View | DeclarationType.Schema | DeclarationType.Database, DeclarationType.Table | DeclarationType.View) { }
  }
}
