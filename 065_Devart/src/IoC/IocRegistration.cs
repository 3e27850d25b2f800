/*
 * A mutable record that IocContainer.AddCore creates for each component type and hands to its
 * resolver on every Resolve. Instance doubles as the resolver's cache. DefaultIocResolver writes
 * singleton results into it, and IocServiceResolver replaces a stored ServiceCreatorCallback with
 * the callback's result.
 */
using System;

namespace Devart.IoC
{
  public class IocRegistration
  {
    public Type ComponentType
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get;
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      set;
    }

    /// <summary>
    /// Decides whether DefaultIocResolver stores the built object in Instance.
    /// </summary>
    public IocLifestyle Lifestyle
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get;
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      set;
    }

    /// <summary>
    /// Produces the object for this registration. Registrations made through Add with an
    /// implementor or instance each get their own DefaultIocResolver.
    /// </summary>
    public IIocResolver Resolver
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get;
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      set;
    }

    /// <summary>
    /// Null for registrations made with an instance, a custom resolver or a service callback.
    /// </summary>
    public Type ImplementorType
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get;
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      set;
    }

    /// <summary>
    /// Both resolvers check this first. When it implements IDisposable, disposing the container
    /// disposes it.
    /// </summary>
    public object Instance
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get;
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      set;
    }
  }
}
