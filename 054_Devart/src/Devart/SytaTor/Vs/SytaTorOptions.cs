/*
 * Lists the extensions installed in Visual Studio by reaching the extension repository service and
 * its results only through reflection. InstalledExtensionsUnion gets the repository object when it
 * is built, and GetInstalled calls its GetInstalledExtensions method, wrapping each returned item
 * in an InstalledExtensionWrapper. Each wrapper reads the Header, InstallPath and State properties
 * from its item when it is constructed. Failures are swallowed, so the caller gets whatever list
 * could be built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.SytaTor.UI;
using Devart.Shell;
using Devart.Shell.Utils;

namespace Devart.SytaTor.Vs
{
	/// <summary>
	/// InstalledExtensionWrapper class wrapped metadata for Installed Extensions.
	/// </summary>
	internal class InstalledExtensionWrapper
	{
		#region Properties
		/// <summary>
		/// Filled once in the constructor from the wrapped object's public properties; the setters
		/// are private.
		/// </summary>
		public IVsExtensionMetadata Header { get; private set; }
		public string InstallPath { get; private set; }
		public VsExtensionState State { get; private set; }
		#endregion Properties
		#region Constructors
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public InstalledExtensionWrapper(Object extensionProperties)
		{
			this.extProperties = extensionProperties;
			this.extType = extProperties.GetType();
			System.Reflection.BindingFlags memberAcess = System.Reflection.BindingFlags.Public |
				System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.Instance;
			// Properties are read by name through InvokeMember, so a missing property or a
			// non-convertible State value throws from this constructor.
			object header = extType.InvokeMember("Header", memberAcess, null, extensionProperties, null);
			Header = new IVsExtensionMetadata(header);
			InstallPath = extType.InvokeMember("InstallPath", memberAcess, null, extensionProperties, null)as string;
			// The boxed State value is unboxed straight into VsExtensionState, so it must already
			// be that enum type.
			State = (VsExtensionState)extType.InvokeMember("State", memberAcess, null, extensionProperties, null);
		}
		#endregion Constructors
		#region Fields
		private Object extProperties;
		private Type extType;
		#endregion Fields
	}

	/// <summary>
	/// Enumerate installed extensions.
	/// </summary>
	internal class InstalledExtensionsUnion
	{

		#region Constructors
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public InstalledExtensionsUnion()
		{
			// May be null when the service cannot be obtained; IsExtensionServiceAvailable checks
			// for that before any call.
			extensionRepository = ServicesSupplier.GetService(VsConstants.IVsExtensionRepository);
		}

		#endregion Constructors
		#region Private Methods

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private bool IsExtensionServiceAvailable()
		{
			return extensionRepository != null;
		}

		#endregion Private Methods

		#region Methods

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public IList<InstalledExtensionWrapper> GetInstalled()
		{
			List<InstalledExtensionWrapper> installedExtensions = new List<InstalledExtensionWrapper>();
			try
			{
				if (IsExtensionServiceAvailable())
				{
					Object enumerableObject = extensionRepository.GetType().InvokeMember("GetInstalledExtensions",
						System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
						System.Reflection.BindingFlags.InvokeMethod, null, extensionRepository, null);

					// Any failure from here on, including a result that is not enumerable, is
					// caught by the outer handler, and the list built so far is returned.
					System.Collections.IEnumerable installedExtensionsEnumerable = enumerableObject as System.Collections.IEnumerable;
					foreach (Object item in installedExtensionsEnumerable)
					{
						try
						{
							// A per-item catch means one extension whose properties cannot be read
							// is skipped without losing the others.
							installedExtensions.Add(new InstalledExtensionWrapper(item));
						}
						catch
						{
						}
					}
				}
			}
			catch
			{
			}
			return installedExtensions;
		}

		#endregion Methods

		#region Fields
		private object extensionRepository;
		#endregion Fields
	}
}
