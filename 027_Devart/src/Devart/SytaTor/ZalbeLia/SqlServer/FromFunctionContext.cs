/*
 * Extends the FROM object completion context so that table-valued functions are also offered.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  internal class FromFunctionContext : FromObjectContext
  {
    public FromFunctionContext(CodeContexts cc)
      : base(cc) => AddType(DeclarationType.TableValuedFunction);
  }
}
