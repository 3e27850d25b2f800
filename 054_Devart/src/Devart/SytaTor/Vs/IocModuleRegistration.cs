/*
 * Registers this module's services: two container singletons once, the first time
 * IDataObjectConverter is unregistered, then the helper and converter mappings on the builder on
 * every call.
 */
using Devart.Shell;

namespace Devart.SytaTor.Vs
{
    public class IocModuleRegistration : IIocModuleRegistration
    {
        public void Register(IIocContainerBuilder builder)
        {
            // One check guards both singletons, so a repeated Register call does not add them
            // again.
            if (!ServiceManager.Container.IsRegistered<IDataObjectConverter>())
            {
                ServiceManager.Container.RegisterSingletone<DataObjectConverter, IDataObjectConverter>();
                ServiceManager.Container.RegisterSingletone<DiffTagManager, IDiffTagManager>();
            }

            builder.Register<ZalbeLiaHostHelper, IZalbeLiaWindowMultiHostHelper>();
            builder.Register<ZalbeLiaHostHelper, IZalbeLiaWindowHostHelper>();

            builder.Register<DataObjectConverter, IDataObjectConverter>();
        }
    }
}
