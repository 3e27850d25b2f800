/*
 * Maps the version-control forms, selectors and user-interaction handler to their interfaces in
 * the shell's shared IoC container, so other code can obtain them by interface.
 */
using Devart.Shell;
using Devart.SytaTor.VersionControl.Controls;


namespace Devart.SytaTor.VersionControl
{
    /// <summary>
    /// The attribute tags this module with the VersionControl feature name.
    /// </summary>
    [IocRegistration(Feature = "VersionControl")]
    public class IocModuleRegistration : IIocModuleRegistration
    {
        public void Register(IIocContainerBuilder builder)
        {
            // Each call pairs a concrete class (first type argument) with its interface (second),
            // and registers into ServiceManager.Container rather than into the builder argument.
            Devart.Shell.IocContainerExtentions.Register<RepositoryEditorForm, IRepositoryEditorForm>(ServiceManager.Container);
            Devart.Shell.IocContainerExtentions.Register<UserInteractionHandler, IUserInteractionHandler>(ServiceManager.Container);
            Devart.Shell.IocContainerExtentions.Register<VersionControlSelector, IVersionControlSelector>(ServiceManager.Container);
            Devart.Shell.IocContainerExtentions.Register<VersionControlFileSelector, IVersionControlFileSelector>(ServiceManager.Container);
            Devart.Shell.IocContainerExtentions.Register<RevisionSelector, IRevisionSelector>(ServiceManager.Container);
            Devart.Shell.IocContainerExtentions.Register<RevisionHistoryForm, IRevisionHistoryForm>(ServiceManager.Container);
        }
    }
}
