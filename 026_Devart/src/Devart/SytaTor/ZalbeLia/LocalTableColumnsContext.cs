/*
 * Creates a named code context for Column declarations, passing TableSource | Database and then
 * TableSource as the remaining base arguments.
 */
using System.Runtime.CompilerServices;

using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
  internal class LocalTableColumnsContext : CodeContext
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public LocalTableColumnsContext(string name)
      : base(name, DeclarationType.Column, DeclarationType.TableSource | DeclarationType.Database, DeclarationType.TableSource)
    {
    }
  }
}
