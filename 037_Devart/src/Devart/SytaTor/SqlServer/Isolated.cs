using System;

namespace Devart.SytaTor.SqlServer
{
    /// <summary>
    /// Creates an instance of the given type in a separate application domain
    /// and unloads that domain on disposal.
    /// </summary>
    internal sealed class Isolated<T> : IDisposable where T : MarshalByRefObject
    {
        private AppDomain domain;
        private T instance;

        /// <summary>
        /// A uniquely named domain gets the current domain's setup, so T's assembly resolves the
        /// same way. Instance is a proxy across the domain boundary.
        /// </summary>
        public Isolated()
        {
            domain = AppDomain.CreateDomain("Isolated:" + Guid.NewGuid().ToString(), null, AppDomain.CurrentDomain.SetupInformation);
            Type type = typeof(T);
            instance = (T)domain.CreateInstanceAndUnwrap(type.Assembly.FullName, type.FullName);
        }

        public T Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// After unloading, the Instance proxy can no longer be used. A second Dispose does
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (domain != null)
            {
                AppDomain.Unload(domain);
                domain = null;
            }
        }
    }
}
