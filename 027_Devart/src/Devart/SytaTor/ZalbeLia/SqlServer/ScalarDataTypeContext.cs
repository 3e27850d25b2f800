/*
 * Narrows the inherited data type context by removing user table types from the declaration types
 * it offers.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  internal class ScalarDataTypeContext : DataTypeContext
  {
    public ScalarDataTypeContext(CodeContexts cc)
      : base(cc) => RemoveTypes(DeclarationType.UserTableType);
  }
}
