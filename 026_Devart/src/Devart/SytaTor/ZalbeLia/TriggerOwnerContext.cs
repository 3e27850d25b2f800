/*
 * Code context for the object that owns a trigger: its base receives tables, views and databases,
 * and Database is also passed again as a separate final argument.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;


namespace Devart.SytaTor.ZalbeLia
{
  public class TriggerOwnerContext : CodeContext
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public
    TriggerOwnerContext(string name)
      : base(name,
              Devart.SytaTor.DeclarationRepository.DeclarationType.Table |
              Devart.SytaTor.DeclarationRepository.DeclarationType.View |
              Devart.SytaTor.DeclarationRepository.DeclarationType.Database,
              DeclarationType.Database)
    {
    }
  }
}
