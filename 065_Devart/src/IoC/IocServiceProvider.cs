/*
 * Adapts IocContainer to the standard IServiceProvider and IServiceContainer interfaces. A parent
 * that is itself an IocContainer becomes the base class parent. Any other provider is kept
 * separately and asked through GetService once local and parent lookups miss, so at most one of
 * the two fallbacks is set. Services added with promote go to the parent's IServiceContainer when
 * one can be found. Callback services are created lazily by IocServiceResolver on first request.
 */
using System;
using System.Linq;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Devart.IoC
{
  [Guid("D2F7B53C-68B9-4c45-8485-9C1838CB6F0B")]
  public class IocServiceProvider : IocContainer, IServiceProvider, IServiceContainer
  {
    /// <summary>
    /// Null when the parent is an IocContainer, so every lookup against a foreign provider goes
    /// through this field.
    /// </summary>
    private IServiceProvider parentProvider;
    
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public IocServiceProvider(IServiceProvider parentProvider)
      : base(parentProvider as IocContainer)
    {
      if (!(parentProvider is IocContainer))
        this.parentProvider = parentProvider;

      // Together with the base constructor's IocContainer entry, the provider answers for four
      // types. Adding a service under any of them later throws ArgumentException.
      Add(typeof(IServiceProvider), this);
      Add(typeof(IServiceContainer), this);
      Add(typeof(IocServiceProvider), this);
    }

    /// <summary>
    /// Asks the provider for IServiceContainer first and falls back to casting it. It is null when
    /// the parent is an IocContainer, so promoted requests then stay local.
    /// </summary>
    private IServiceContainer ParentServiceContainer
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get
      {
        var svc = parentProvider != null ? (IServiceContainer)parentProvider.GetService(typeof(IServiceContainer)) : null;
        if (svc == null)
          svc = parentProvider as IServiceContainer;
        return svc;
      }
    }

    /// <summary>
    /// Сеттер для родительского контейнера/сервис-провайдера
    /// </summary>
    /// <remarks>
    /// Предполагается использование данного функционала только в hosted
    /// приложениях когда регистрация глобальных сервисов должна проходить
    /// до инициализации в общем хосте.
    /// </remarks>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public void SetParent(IServiceProvider parentProvider)
    {
      // Unlike the base SetParent, this refuses any change, even to null, once either kind of
      // parent is set.
      if (this.parentProvider != null || parent != null)
        throw new InvalidOperationException("Parent container cannot be changed");

      if (parentProvider is IocContainer)
        base.SetParent((IocContainer)parentProvider);
      else
        this.parentProvider = parentProvider;
    }

    /// <summary>
    /// The parent provider is asked for an actual instance, so this check runs that provider's full
    /// lookup.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override bool CanResolve(Type serviceType)
    {
      var res = base.CanResolve(serviceType);
      if (!res && parentProvider != null)
        return parentProvider.GetService(serviceType) != null;
      else
        return res;
    }

    /// <summary>
    /// The base looks locally and in the parent container; the foreign provider is asked only when
    /// that yields null. A null from it makes Resolve throw ComponentNotFoundException.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override object ResolveCore(Type serviceType)
    {
      object res = base.ResolveCore(serviceType);

      //try resolve from parent provider
      if (res == null && parentProvider != null)
        res = parentProvider.GetService(serviceType);
      return res;
    }

    #region IServiceProvider
    /// <summary>
    /// Goes through TryResolve, so unknown services give null rather than an exception.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public object GetService(Type serviceType)
    {
      return TryResolve(serviceType);
    }
    #endregion

    #region IServiceContainer

    /// <summary>
    /// With promote and a reachable parent container, the whole call is forwarded and the null
    /// checks here are skipped. Otherwise the callback is stored as the registration's Instance and
    /// run once, on first resolve, by IocServiceResolver.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void AddService(Type serviceType, ServiceCreatorCallback callback, bool promote)
    {
      if (promote && ParentServiceContainer != null)
      {
        ParentServiceContainer.AddService(serviceType, callback, promote);
        return;
      }

      if (serviceType == null)
        throw new ArgumentNullException("serviceType");
      if (callback == null)
        throw new ArgumentNullException("callback");

      AddCore(serviceType, null, callback, IocServiceResolver.Instance, IocLifestyle.Singletone);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void AddService(Type serviceType, ServiceCreatorCallback callback)
    {
      AddService(serviceType, callback, false);
    }

    /// <summary>
    /// Stored through Add, so the default resolver returns this exact object.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void AddService(Type serviceType, object serviceInstance, bool promote)
    {
      if (promote && ParentServiceContainer != null)
      {
        ParentServiceContainer.AddService(serviceType, serviceInstance, promote);
        return;
      }

      if (serviceType == null)
        throw new ArgumentNullException("serviceType");
      if (serviceInstance == null)
        throw new ArgumentNullException("serviceInstance");


      Add(serviceType, serviceInstance);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void AddService(Type serviceType, object serviceInstance)
    {
      AddService(serviceType, serviceInstance, false);
    }

    /// <summary>
    /// With promote, the removal happens only in the parent; any local registration stays.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void RemoveService(Type serviceType, bool promote)
    {
      if (promote && ParentServiceContainer != null)
      {
        ParentServiceContainer.RemoveService(serviceType, promote);
        return;
      }

      if (serviceType == null)
        throw new ArgumentNullException("serviceType");

      Remove(serviceType);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void RemoveService(Type serviceType)
    {
      RemoveService(serviceType, false);
    }

    #endregion

  }
}
