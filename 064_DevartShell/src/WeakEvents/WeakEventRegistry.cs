/*
 * Keeps listeners wrapped in WeakDelegateReference and treats a null Target as a listener that is
 * gone, pruning such entries on removal and before each raise.
 */
namespace WeakEvents
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Devart.Shell;
    using System.Runtime.CompilerServices;

    internal class WeakEventRegistry
    {
        private readonly List<WeakDelegateReference> listeners = new List<WeakDelegateReference>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public WeakEventRegistry()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddListener(System.Delegate listener)
        {
            listeners.Add(new WeakDelegateReference(listener, false));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveListener(System.Delegate listener)
        {
            // Removes every matching entry, so a delegate added twice goes in one call, and dead
            // entries are swept at the same time.
            listeners.RemoveAll(reference =>{ object target = reference.Target; 
	            return listener.Equals(target) || (target == null);});
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RaiseEvent(params object[] args)
        {
            listeners.RemoveAll(listener => listener.Target == null);

            // Iterating over a copy lets a handler add or remove listeners mid-raise. The null
            // check skips targets lost after the prune.
            foreach (var listener in listeners.ToList().Select(listener => listener.Target).Where(listener => listener != null))
            {
                listener.DynamicInvoke(args);
            }
        }
    }
}
