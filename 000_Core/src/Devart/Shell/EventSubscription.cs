using System;
using System.Reflection;
using System.Threading;

namespace Devart.Shell
{
  /// <summary>
  /// One subscriber of an event: its handler, held strongly or weakly, and the thread it is
  /// called on.
  /// </summary>
  public sealed class EventSubscription
  {
    private readonly Delegate strongHandler;
    private readonly WeakReference weakTarget;
    private readonly MethodInfo method;
    private readonly Type handlerType;
    private readonly ThreadOption threadOption;
    private readonly SynchronizationContext context;

    public EventSubscription(Delegate handler, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
    {
      if (handler == null)
        throw new ArgumentNullException("handler");
      this.method = handler.Method;
      this.handlerType = handler.GetType();
      // Static handlers and handlers kept alive are held directly; others only through their target.
      if (keepSubscriberReferenceAlive || handler.Target == null)
        this.strongHandler = handler;
      else
        this.weakTarget = new WeakReference(handler.Target);
      this.threadOption = threadOption;
      this.context = SynchronizationContext.Current;
    }

    public ThreadOption ThreadOption
    {
      get { return this.threadOption; }
    }

    /// <summary>Whether the subscriber still exists.</summary>
    public bool IsAlive
    {
      get { return this.strongHandler != null || this.weakTarget.IsAlive; }
    }

    /// <summary>Whether this subscription calls the given handler.</summary>
    public bool Matches(Delegate handler)
    {
      if (handler == null)
        return false;
      if (this.strongHandler != null)
        return this.strongHandler.Equals(handler);
      return this.method == handler.Method && ReferenceEquals(this.weakTarget.Target, handler.Target);
    }

    public void Invoke(object payload)
    {
      Delegate handler = this.GetHandler();
      if (handler == null)
        return;
      switch (this.threadOption)
      {
        case ThreadOption.UIThread:
          if (this.context != null && SynchronizationContext.Current != this.context)
            this.context.Post(state => handler.DynamicInvoke(payload), null);
          else
            handler.DynamicInvoke(payload);
          break;
        case ThreadOption.BackgroundThread:
          ThreadPool.QueueUserWorkItem(state => handler.DynamicInvoke(payload));
          break;
        default:
          handler.DynamicInvoke(payload);
          break;
      }
    }

    private Delegate GetHandler()
    {
      if (this.strongHandler != null)
        return this.strongHandler;
      object target = this.weakTarget.Target;
      if (target == null)
        return null;
      return Delegate.CreateDelegate(this.handlerType, target, this.method);
    }
  }
}
