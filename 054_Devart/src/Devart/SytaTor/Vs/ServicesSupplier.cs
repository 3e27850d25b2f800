/*
 * Static access point to Visual Studio services: setting Dte wraps it in a ServiceProvider, and
 * every lookup goes through that provider, giving null until Dte has been set to a non-null value.
 */
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using EnvDTE80;
using System;

namespace Devart.SytaTor.Vs
{
    public static class ServicesSupplier
    {
        private static DTE2 _dte;
		private static ServiceProvider _serviceProvider;

		public static DTE2 Dte
        {
            get { return _dte; }
            set
            {
                _dte = value;
                // Assigning null keeps the previous provider, so lookups still go to the old one.
                if (_dte != null)
				{
                    _serviceProvider = new ServiceProvider((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)_dte);
                }
            }
        }

        public static ServiceProvider Provider
        {
            get { return _serviceProvider; }
        }

        public static IVsTextManager TextManager
        {
            get { return GetService(typeof(SVsTextManager)) as IVsTextManager; }
        }

        public static IVsMonitorSelection MonitorSelection
        {
            get { return GetService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection; }
        }

        public static IVsRunningDocumentTable DocumentTable
        {
            get { return GetService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable; }
        }

        public static object GetService(Guid guid)
        {
            // Null before Dte is first set; the typed properties above then also return null, as
            // their as casts do for a missing or differently typed service.
            return _serviceProvider == null ? null : _serviceProvider.GetService(guid);
        }

        public static object GetService(Type type)
        {
            return _serviceProvider == null ? null : _serviceProvider.GetService(type);
        }
    }
}
