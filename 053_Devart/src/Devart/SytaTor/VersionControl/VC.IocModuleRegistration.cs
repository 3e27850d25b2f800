/*
 * Registers the version-control dialogs and selectors with the shared IoC container, so code that
 * resolves one of these interfaces receives the implementation mapped here.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Devart.Shell;
using Devart.SytaTor.VersionControl.Controls;
using InteractionHandling;

namespace Devart.SytaTor.VersionControl
{
	public class IocModuleRegistration : IIocModuleRegistration
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Register(IIocContainerBuilder builder)
		{
			// Each call maps the first type to the interface named second; for example, resolving
			// IRevisionSelector yields a RevisionSelector.
			ServiceManager.Container.Register<RepositoryEditorForm, IRepositoryEditorForm>();
			ServiceManager.Container.Register<InteractionHandler, IUserInteractionHandler>();
			ServiceManager.Container.Register<VersionControlSelector, IVersionControlSelector>();
			ServiceManager.Container.Register<VersionControlFileSelector, IVersionControlFileSelector>();
			ServiceManager.Container.Register<RevisionSelector, IRevisionSelector>();
			ServiceManager.Container.Register<RevisionHistoryForm, IRevisionHistoryForm>();
		}
	}
}
