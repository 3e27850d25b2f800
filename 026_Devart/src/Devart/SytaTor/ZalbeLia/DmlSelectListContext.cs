/*
 * Column context for a DML select list: on construction it adds the DmlAlias and ColumnPrefix
 * declaration kinds on top of what its ColumnContext base sets up.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;


namespace Devart.SytaTor.ZalbeLia
{
  public class DmlSelectListContext : ColumnContext
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public
    DmlSelectListContext(string name)
      : base(name)
    {
      // Both kinds go in as one combined flag value, the typed null fills the BitSet parameter,
      // and TableSource is passed as the last argument.
      AddType(Devart.SytaTor.DeclarationRepository.DeclarationType.DmlAlias | Devart.SytaTor.DeclarationRepository.DeclarationType.ColumnPrefix, (BitSet)null, Devart.SytaTor.DeclarationRepository.DeclarationType.TableSource);
    }
  }
}
