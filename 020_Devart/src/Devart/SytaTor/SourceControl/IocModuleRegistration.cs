/*
 * Registers SourceControlService as the singleton implementation of ISourceControlService in the
 * shared container.
 */
using Devart.Shell;

namespace Devart.SytaTor.SourceControl
{
    [IocRegistration]
    public class IocModuleRegistration : IIocModuleRegistration
    {
        public void Register(IIocContainerBuilder builder)
        {
            ((IIocContainerBuilder)ServiceManager.Container).RegisterSingletone<SourceControlService, ISourceControlService>();
        }
    }
}
