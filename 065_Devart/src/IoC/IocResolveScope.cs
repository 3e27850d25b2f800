/*
 * Makes an object resolvable from a container for the lifetime of a using block. The constructor
 * registers the instance under the given type as a singleton, and Dispose removes that
 * registration. Registering a type that is already present throws ArgumentException, and removal
 * does not dispose the instance.
 */
using System;
using System.Collections.Generic;

namespace Devart.IoC
{
  /// <summary>
  /// Разрешения компонента IoC на время существования scoped-обьекта
  /// </summary>
  /// <remarks>
  /// Поведение аналогично <see cref="using" />
  /// </remarks>
  public class IocResolveScope : IDisposable
  {

    private readonly IocContainer container;
    private readonly Type externalType;
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public IocResolveScope(IocContainer container, Type externalType, object externalInsatnce)
    {
      this.container = container;
      this.externalType = externalType;
      // Passes through IocContainer.Add, which throws on a null instance.
      container.Add(externalType, externalInsatnce);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void Dispose()
    {
      container.Remove(externalType);
    }
  }
}
