/*
 * Lists installed IDE extensions by calling a public GetInstalledExtensions method, through
 * reflection, on a service object that is fetched once in the constructor. Each returned item is
 * wrapped in an ExtensionInfo. Failures yield an empty or partial list instead of an exception.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Utils;
using EnvDTE80;
using EnvDTE;

namespace ExtensionDiscovery {
	internal class ExtensionFinder {
		private object extensionManager;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ExtensionFinder() {
			// A null result here makes GetExtensions return an empty list.
			extensionManager = global::Devart.SytaTor.Vs.ServicesSupplier.GetService(global::Modules.ModuleIds.ModuleIdAux10);
		}

		private bool HasExtensionManager {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get {
				return !(extensionManager == null);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public global::System.Collections.Generic.IList<global::Extensions.ExtensionInfo> GetExtensions() {
			global::System.Collections.Generic.List<global::Extensions.ExtensionInfo> extensions = new global::System.Collections.Generic.List<global::Extensions.ExtensionInfo>();
			try {
				if (HasExtensionManager) {
					global::System.Type managerType = extensionManager.GetType();
					// If the call returns something that is not enumerable, installed is null and
					// the foreach throws. The outer catch absorbs this and leaves the list empty.
					global::System.Collections.IEnumerable installed = managerType.InvokeMember("GetInstalledExtensions", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.InvokeMethod, null, extensionManager, null) as global::System.Collections.IEnumerable;
					foreach (object item in installed) {
						try {
							// Items that ExtensionInfo cannot wrap are skipped, and the remaining
							// items are still listed.
							extensions.Add(new global::Extensions.ExtensionInfo(item));
						}
						catch {
						}
					}
				}
			}
			catch {
			}
			return extensions;
		}
	}
}
