/*
 * Weak reference that also carries a name string, set at construction and freely reassignable
 * afterwards.
 */
using System;
namespace Devart.Common
{
    internal class NamedWeakReference : WeakReference
    {
        public NamedWeakReference(object value, string strName)
            : base(value)
        {
            this.Name = strName;
        }

        public string Name;
    }
}
