using System;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using Devart.Shell;

namespace Devart.Shell.Vs
{
	/// <summary>
	/// Implements ModuleManager interface using Visual Studio to obtain a service.
	/// </summary>
	internal sealed class VsModuleManager : ModuleManager
	{
		public IVsServiceProvider vsServiceProvider;

		public VsModuleManager(IVsServiceProvider sp)
		{
			vsServiceProvider = sp;
		}
		
		/// <summary>
		/// Asking the IDE for the service by module id makes it load the package that provides it;
		/// this is skipped once the module is loaded.
		/// </summary>
		public override IModule LoadModule(Guid moduleId)
		{
			// Get service
			if (!IsModuleLoaded(moduleId))
				vsServiceProvider.GetService(moduleId);
			
			// Base call
			return base.LoadModule(moduleId);
		}
	}
}
