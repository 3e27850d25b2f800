using System;
using System.Security.Permissions;

namespace Devart.SytaTor.SqlServer
{
	/* Some assemblies can be loaded several times in the same process, and we can create isolated domains to avoid this problem. */

    internal sealed class Isolated<T> : IDisposable where T : MarshalByRefObject
    {
        private AppDomain domain;

        private T instance;

        public Isolated()
        {
            // A unique name keeps each domain distinct, and the current setup is copied so
            // assemblies resolve the same way.
            domain = AppDomain.CreateDomain("Isolated:" + Guid.NewGuid(), null, AppDomain.CurrentDomain.SetupInformation);

            Type type = typeof(T);

            // T must derive from MarshalByRefObject, so calls go through a proxy into the other
            // domain.
            instance = (T)domain.CreateInstanceAndUnwrap(type.Assembly.FullName, type.FullName);
        }

        public T Instance
        {
            get { return instance; }
        }

        public void Dispose()
        {
            if (domain != null)
            {
                // Unloading ends the proxy; Instance must not be used after Dispose.
                AppDomain.Unload(domain);
                domain = null;
            }
        }
    }
}
