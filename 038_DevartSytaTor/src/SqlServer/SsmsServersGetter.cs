/*
 * Runs a server-list import in a throwaway application domain: Isolated creates the domain and a
 * proxied worker instance, GetServers calls Import through it, then disposal unloads the domain.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.SqlServer
{
    internal sealed class Isolated<T> : IDisposable where T : MarshalByRefObject
    {
        private AppDomain _appDomain;
        private T _instance;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Isolated()
        {
            // The Guid suffix gives each domain a distinct name, and the copied setup lets it
            // resolve assemblies like the current domain.
            this._appDomain = AppDomain.CreateDomain("Isolated:" + Guid.NewGuid(),
                null, AppDomain.CurrentDomain.SetupInformation);
            Type type = typeof(T);
            // T derives from MarshalByRefObject, so this is a proxy whose calls run inside the new
            // domain.
            this._instance = (T)_appDomain.CreateInstanceAndUnwrap(
                type.Assembly.FullName, type.FullName);
        }

        public T Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _instance;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // The null check lets Dispose run more than once without unloading twice.
            if (_appDomain != null)
            {
                AppDomain.Unload(_appDomain);
                _appDomain = null;
            }
        }
    }

    public static class SsmsServersGetter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GetServers()
        {
            using(Isolated<SsmsConnectionsGetter> isolated = new Isolated<SsmsConnectionsGetter>())
            {
				// Import finishes before the using block unloads the domain.
				return isolated.Instance.Import();
            }
        }
    }
}
