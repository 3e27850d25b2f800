/*
 * Exception raised for a module that cannot be found or fails to load, carrying the module's
 * failure as inner exception and naming its Id and assembly.
 */
using System;

namespace Devart.Shell
{
	class ModuleLoadException : Exception
	{
		private string message;

		public ModuleLoadException(ModuleEntry module, bool notExist)
			: base("", module.LoadingFailedException)
		{
			if (notExist)
				message = string.Format("Cannot find module: {0},{1}", module.Id, module.AssemblyName);
			else
				message = string.Format("Module loading failed: {0},{1}", module.Id, module.AssemblyName);
		}

		public override string Message
		{
			get { return message; }
		}
	}
}
