/*
 * Code context whose constructor gives its base only the Table and Database declaration kinds and
 * does no further setup.
 */
using System.Runtime.CompilerServices;


namespace Devart.SytaTor.ZalbeLia
{
  public class TableContext : CodeContext
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public
    TableContext(string name)
      : base(name, Devart.SytaTor.DeclarationRepository.DeclarationType.Table | Devart.SytaTor.DeclarationRepository.DeclarationType.Database)
    { }
  }
}
