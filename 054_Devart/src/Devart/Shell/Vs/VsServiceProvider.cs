/*
 * Resolves Visual Studio services through either a COM OLE service provider or a managed
 * System.IServiceProvider. Lookups by type try the managed provider first, then fall back to a COM
 * QueryService keyed on the type's GUID. That query asks for IUnknown and turns the returned
 * pointer into a runtime object. Each instance keeps only the provider its constructor received.
 * Static helpers run the same lookups against any object passed in.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Devart.SytaTor;
using Devart.SytaTor.Vs;
using Devart.SytaTor.Utils;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager;
using Microsoft.VisualStudio.TextManager.Interop;
using IVsSqlEditorFactory = Microsoft.VisualStudio.Shell.Interop.IVsEditorFactory;

namespace Devart.Shell.Vs
{
	public class VsServiceProvider : IVsServiceProvider
	{
		/// <summary>
		/// Set only by the COM constructor; it stays null for instances built from a managed
		/// provider.
		/// </summary>
		private Microsoft.VisualStudio.OLE.Interop.IServiceProvider _serviceProvider;
		/// <summary>
		/// Set only by the managed constructor; it stays null for instances built from a COM
		/// provider.
		/// </summary>
		private System.IServiceProvider _SystemServiceProvider;

		public VsServiceProvider(Microsoft.VisualStudio.OLE.Interop.IServiceProvider provider)
		{
			_serviceProvider = provider;
		}

        public VsServiceProvider(System.IServiceProvider provider)
        {
            _SystemServiceProvider = provider;
        }

		/// <summary>
		/// IID_IUnknown, so QueryService returns the service as a plain IUnknown pointer.
		/// </summary>
		static readonly Guid UnknownServiceGuid = new Guid("00000000-0000-0000-C000-000000000046");

		/// <summary>
		/// Returns null when the provider is not the COM interface, when QueryService fails, or
		/// when it returns no pointer.
		/// </summary>
		public static object GetService(object provider, Guid serviceId)
		{
			Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider = provider as Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

			if (serviceProvider == null)
			{
				return null;
			}

			IntPtr result = IntPtr.Zero;

			Guid guidUnknownService = UnknownServiceGuid;
			int hr = serviceProvider.QueryService(ref serviceId, ref guidUnknownService, out result);

			// A negative HRESULT is a failure code; a success code with a null pointer is also
			// treated as not found.
			if (hr < 0 || result == IntPtr.Zero)
			{
				return null;
			}

			// GetObjectForIUnknown takes its own reference, so the one returned by QueryService is
			// released right after.
			object service = Marshal.GetObjectForIUnknown(result);

			Marshal.Release(result);

			return service;
		}

		/// <summary>
		/// Tries the managed IServiceProvider first, then falls back to a COM lookup by the type's
		/// GUID.
		/// </summary>
		public static object GetService(object provider, Type serviceType)
		{
			if (provider == null || serviceType == null)
			{
				return null;
			}

			object service = null;

			IServiceProvider typedProvider = provider as IServiceProvider;
			if (typedProvider != null)
			{
				service = typedProvider.GetService(serviceType);
			}

			if (service == null)
			{
				// If the managed provider returned nothing, this retries over COM; a provider
				// implementing only the managed interface still yields null.
				service = GetService(provider, serviceType.GUID);
			}

			return service;
		}
		#region IVsServiceProvider Members

		/// <summary>
		/// Same steps as the static Guid overload, but uses the stored COM provider, so it returns
		/// null for instances built from a managed provider.
		/// </summary>
		public object GetService(Guid serviceId)
		{
            if (_serviceProvider == null)
                return null;

			IntPtr result = IntPtr.Zero;

			Guid guidUnknownService = UnknownServiceGuid;
			int hr = _serviceProvider.QueryService(ref serviceId, ref guidUnknownService, out result);

			if (hr < 0 || result == IntPtr.Zero)
			{
				return null;
			}

			object service = Marshal.GetObjectForIUnknown(result);

			Marshal.Release(result);

			return service;
		}

		#region GetService(Type serviceType)
		/// <summary>
		/// Unlike the static overloads, a null type throws here instead of returning null.
		/// </summary>
		public object GetService(Type serviceType)
		{

            if (serviceType == null)
			{
				throw new ArgumentException("'serviceType' cannot be null.");
			}

            // When the instance was built from a COM provider this is null, and the lookup goes
            // straight to the GUID path below.
            object service = _SystemServiceProvider == null ? null : _SystemServiceProvider.GetService(serviceType);
			if (service != null)
			{
				return service;
			}
			return this.GetService(serviceType.GUID);
		}
		#endregion

        #region IServiceProvider Members
        public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
        {
            if (_serviceProvider != null)
            {
                // Forwards riid unchanged, so the caller owns any reference returned in ppvObject.
                return _serviceProvider.QueryService(ref guidService, ref riid, out ppvObject);
            }
            ppvObject = IntPtr.Zero;
            // Instances built from a System.IServiceProvider have no COM provider and report
            // E_UNEXPECTED.
            return VSConstants.E_UNEXPECTED;
        }
        #endregion

		#endregion
	}
}
