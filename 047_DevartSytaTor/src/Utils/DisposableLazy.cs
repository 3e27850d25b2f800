/*
 * Extends Lazy<T> so that Dispose releases the value only when it has been created. A custom
 * action is used when one is given, and T's own Dispose otherwise. Construction throws
 * ArgumentException when T is not IDisposable and no action is supplied.
 */
using System;

namespace Devart.SytaTor.Utils
{
    public class DisposableLazy<T> : Lazy<T>, IDisposable
    {
        Action<T> disposeAction;
        public DisposableLazy(Func<T> valueFactory, Action<T> dispose, bool isThreadSafe = true)
            : base(valueFactory, isThreadSafe)
        {
            disposeAction = dispose;
            if (dispose == null && !typeof(IDisposable).IsAssignableFrom(typeof(T)))
            {
                throw new ArgumentException(typeof(T).FullName + " is not disposable and no custom dispose action is specified");
            }
        }

        public void Dispose()
        {
            // Checking IsValueCreated keeps Dispose from running the factory just to dispose its
            // result.
            if (IsValueCreated)
            {
                if (disposeAction != null)
                {
                    disposeAction(Value);
                }
                else
                {
                    ((IDisposable)Value).Dispose();
                }
            }
        }
    }

}
