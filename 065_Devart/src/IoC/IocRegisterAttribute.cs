/*
 * Marks a class for registration by IocContainer.ScanAssembly under the given component type and
 * lifestyle. Repeating the attribute registers the class under several component types.
 */
using System;

namespace Devart.IoC
{
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public class IocRegisterAttribute : Attribute
  {
    private readonly Type componentType;
    private readonly IocLifestyle lifestyle;
    /// <summary>
    /// Defaults to the singleton lifestyle, so the scanned class is built once and then reused.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public IocRegisterAttribute(Type componentType)
      : this(componentType, IocLifestyle.Singletone)
    {
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public IocRegisterAttribute(Type componentType, IocLifestyle lifestyle)
    {
      this.componentType = componentType;
      this.lifestyle = lifestyle;
    }

    /// <summary>
    /// Becomes the key in the container's registrations; the decorated class is the implementation
    /// built for it.
    /// </summary>
    public Type ComponentType
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return componentType; }
    }

    public IocLifestyle Lifestyle
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return lifestyle; }
    }
  }
}
