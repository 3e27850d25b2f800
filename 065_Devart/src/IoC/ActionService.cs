/*
 * Resolves action objects by type through a chain of lookups. Each service first asks its own IoC
 * container, and that container falls back to the service provider it was built over. Only then
 * does the service defer to the parent action service. Registrations always go to the local
 * container, so a child can add or shadow actions without touching its parent. A lookup that no
 * level can satisfy throws InvalidOperationException, so callers that may miss should check
 * HasAction first.
 */
using System;
using System.Collections.Generic;

namespace Devart.IoC
{
  /// <summary>
  /// Иерархический сервис действий
  /// </summary>
  public class ActionService : IActionService
  {

    /// <summary>
    /// Built fresh for each action service over the given provider. An IocContainer argument
    /// becomes its parent container, and any other provider is queried through GetService.
    /// </summary>
    private readonly IocServiceProvider container;
    private readonly IActionService parentService;
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public ActionService(IServiceProvider svcProvider)
      : this(svcProvider, null)
    {

    }

    /// <summary>
    /// A null parent makes this the root, where a failed lookup ends in an exception.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public ActionService(IServiceProvider svcProvider, IActionService actionSvc)
    {
      parentService = actionSvc;
      container = new IocServiceProvider(svcProvider);
    }

    public IAction this[Type actionType]
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return GetAction(actionType); }
    }

    /// <summary>
    /// Example: if action A is registered only in the parent, the local CanResolve is false, so the
    /// call recurses into the parent and returns its instance. With no parent, the
    /// InvalidOperationException is thrown instead.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public IAction GetAction(Type actionType)
    {
      if (container.CanResolve(actionType))
        return (IAction)container.Resolve(actionType);
      else if (parentService != null)
        return parentService.GetAction(actionType);
      else
        throw new InvalidOperationException(string.Format("Action {0} not found", actionType));
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public T GetAction<T>() where T : IAction
    {
      return (T)GetAction(typeof(T));
    }

    /// <summary>
    /// Uses the same order as GetAction, so true means some level has the type registered or its
    /// provider reports it.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool HasAction(Type actionType)
    {
      return container.CanResolve(actionType) || (parentService != null && parentService.HasAction(actionType));
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool HasAction<T>() where T : IAction
    {
      return HasAction(typeof(T));
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void RegisterAction<TAction>() where TAction : IAction
    {
      RegisterAction(typeof(TAction));
    }

    /// <summary>
    /// The type is its own implementation and is kept as a singleton, so every lookup returns the
    /// same instance. Registering a type already present locally throws ArgumentException.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void RegisterAction(Type actionType)
    {
      container.Add(actionType, actionType, IocLifestyle.Singletone);
    }

    /// <summary>
    /// The given instance is returned as is for every lookup of actionType.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void RegisterAction(Type actionType, IAction action)
    {
      container.Add(actionType, action);
    }

    /// <summary>
    /// Maps actionType to another implementation type, which is built on first lookup and kept as a
    /// singleton by the container's default.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void RegisterAction(Type actionType, Type actionInstanceType)
    {
      container.Add(actionType, actionInstanceType);
    }

    /// <summary>
    /// Removes only the local registration, so a parent's registration of the same type becomes
    /// visible again.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void UnregisterAction(Type actionType)
    {
      container.Remove(actionType);
    }

    /// <summary>
    /// An unknown type throws rather than returning false. args are passed through unchanged to
    /// Execute, whose result is returned.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool ExecuteAction(Type actionType, params object[] args)
    {
      var action = GetAction(actionType);
      return action != null && action.Execute(args);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool ExecuteAction<T>(params object[] args) where T : IAction
    {
      return ExecuteAction(typeof(T), args);
    }
  }
}
