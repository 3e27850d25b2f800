namespace Devart.SytaTor.VersionControl
{
    using Devart.Shell;

    /// <summary>
    /// Implements <see cref="IIocModuleRegistration"/> for the version control module.
    /// </summary>
    [IocRegistration]
    public class IocModuleRegistration : IIocModuleRegistration
    {
        /// <summary>
        /// Registers the module's singletons.
        /// </summary>
        /// <param name="builder">Container builder instance.</param>
        public void Register(IIocContainerBuilder builder)
        {
            // Each service is registered as a singleton, so the whole application shares one
            // client manager and one client pool.
            ServiceManager.Container.RegisterSingletone<VersionControlService, IVersionControlService>();
            ServiceManager.Container.RegisterSingletone<VersionControlClientManager, IVersionControlClientManager>();
            ServiceManager.Container.RegisterSingletone<RepositoryInfoSerializer, IRepositoryInfoSerializer>();
        }
    }
}
