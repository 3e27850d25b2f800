/*
 * Extends the inherited table completion context by adding schemas to the declaration types it
 * offers.
 */
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  internal class TableSchemaContext : TableContext
  {
    public TableSchemaContext(CodeContexts cc)
      : base(cc) => AddType(DeclarationType.Schema);
  }
}
