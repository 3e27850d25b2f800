/*
 * Exposes the version-control UI to the shell's IoC setup. GetExports hands back the registration
 * type, and its Register method maps each UI class to the interface callers resolve.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.VersionControl.Controls;
using Devart.Shell;
using Devart.Shell.Integration.Interfaces;

namespace Devart.SytaTor.VersionControl.UI
{
	public class ExportModule : IExportModule
	{
        public IEnumerable<Type> GetExports()
        {
			return new Type[]
			{
				typeof(IocModuleRegistration),
			};
        }
	}

	[Devart.Shell.IocRegistration(Feature = "VersionControl")]
	internal class IocModuleRegistration : Devart.Shell.IIocModuleRegistration
    {
		public void Register(Devart.Shell.IIocContainerBuilder builder)
		{
			// These two mappings go directly into the shared ServiceManager container, while the
			// remaining four go through the builder passed in.
			Devart.Shell.ServiceManager.Container.Register<RepositoryEditorForm, IRepositoryEditorForm>();
			Devart.Shell.ServiceManager.Container.Register<UserInteractionHandler, IUserInteractionHandler>();
			builder.Register<VersionControlSelector, IVersionControlSelector>();
			builder.Register<VersionControlFileSelector, IVersionControlFileSelector>();
			builder.Register<RevisionSelector, IRevisionSelector>();
			builder.Register<RevisionHistoryForm, IRevisionHistoryForm>();
		}
    }
}
