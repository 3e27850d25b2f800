using System;
using System.Reflection;

namespace Devart.Shell
{
  /// <summary>
  /// A reference to a delegate that, unless told to keep it alive, holds the delegate's target
  /// weakly: once the target is collected, <see cref="Target"/> answers null. A delegate of a
  /// static method is always held strongly.
  /// </summary>
  public class WeakDelegateReference
  {
    private readonly Delegate strongDelegate;
    private readonly WeakReference weakTarget;
    private readonly MethodInfo method;
    private readonly Type delegateType;

    public WeakDelegateReference(Delegate @delegate, bool keepReferenceAlive)
    {
      if (@delegate == null)
        throw new ArgumentNullException("delegate");
      if (keepReferenceAlive || @delegate.Target == null)
        strongDelegate = @delegate;
      else
      {
        weakTarget = new WeakReference(@delegate.Target);
        method = @delegate.Method;
        delegateType = @delegate.GetType();
      }
    }

    /// <summary>The delegate, rebuilt on its target while the target lives; null after it was collected.</summary>
    public Delegate Target
    {
      get
      {
        if (strongDelegate != null)
          return strongDelegate;
        object target = weakTarget.Target;
        if (target == null)
          return null;
        return Delegate.CreateDelegate(delegateType, target, method);
      }
    }
  }
}
