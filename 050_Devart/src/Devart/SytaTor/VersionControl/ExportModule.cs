/*
 * Lists the types this assembly exports to the shell: the IoC registration and the version control
 * module.
 */
using System;
using System.Collections.Generic;
using Devart.Shell.Integration.Interfaces;

namespace Devart.SytaTor.VersionControl
{
	public class ExportModule : IExportModule
	{
		public IEnumerable<Type> GetExports()
		{
			return new Type[] {typeof(IocModuleRegistration), typeof(Devart.SytaTor.VersionControl.VersionControlModule)};
		}
	}
}
