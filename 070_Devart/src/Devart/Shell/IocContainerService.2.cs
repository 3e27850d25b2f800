/*
 * Exposes one root IoC container to the shell and forwards registration, lookup and hierarchy
 * calls to it. SaveToCache creates the root, fills it from every IIocModuleRegistration export
 * found through MEF, and writes it to the cache stream. LoadFromCache creates the root and reads
 * it back instead. Until one of the two runs, the members that forward to the root throw
 * NullReferenceException. Each Resolve call runs inside a UnitOfResolve so the module manager sees
 * it as one loading pass, and Unload disposes the root.
 */
using System;
using Devart.Shell.Common;
using Devart.Shell.IocContainer;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Devart.Shell.Common.Utils;

namespace Devart.Shell
{
    internal class IocContainerService : IIocContainer, IIocContainerBuilder, IDisposable, IService, ICacheable, IIocContainerHierarchyItem
    {
        /// <summary>
        /// Brackets a resolve with BeginLoad and EndLoad on the module manager when
        /// ServiceManager.Modules implements IModuleManagerShell; otherwise it does nothing.
        /// </summary>
        private class UnitOfResolve : IDisposable
        {
            private bool result;
            private IModuleManagerShell moduleManager;

            public UnitOfResolve()
            {
                moduleManager = ServiceManager.Modules as IModuleManagerShell;

                if (moduleManager != null)
                    result = moduleManager.BeginLoad();
            }

            public void Dispose()
            {
                // EndLoad is called only when BeginLoad returned true, so a pass that did not
                // begin is never ended.
                if (result)
                    moduleManager.EndLoad();
            }
        }

        #region Field

        private Container rootContainer;

        #endregion

        #region Ctor

        public IocContainerService()
        {
        }
       
        #endregion
       
        private Container LoadModules()
        {

            // The cast expects the registered IMefService to be a MefService and throws
            // InvalidCastException otherwise.
            MefService mefService = (MefService)ServiceManager.GetService<IMefService>();
            IEnumerable<IExportDefinition> registrationTypes = mefService.GetExports<IIocModuleRegistration>();

            // Modules register into their own container, built with the MEF service's Id, which
            // SaveToCache then adds to the root.
            Container root = new Container(mefService.Id, null);
            if (registrationTypes != null)
            {
                foreach (IExportDefinition type in registrationTypes)
                {
                    // Type.GetType resolves the stored name; names it cannot resolve are traced
                    // and skipped.
                    Type instanceType = Type.GetType(type.Type);
                    if (instanceType == null)
                    {
                        Tracer.WriteInfoLine(string.Format("IocContainerService::LoadModules type is null:'{0}'.", type.Type));
                        continue;
                    }

                    // Only types with a public parameterless constructor are created; others are
                    // skipped without a trace line.
                    System.Reflection.ConstructorInfo constructor = instanceType.GetConstructor(new Type[0]);
                    if (constructor != null)
                    {
                        IIocModuleRegistration instance = (IIocModuleRegistration)constructor.Invoke(new object[0]);
                        Tracer.WriteInfoLine("IocContainerService::LoadModules: '{0}'", instanceType.AssemblyQualifiedName);
                        // Each registration adds its own components to the module container, not
                        // directly to the root.
                        instance.Register(root);
                    }
                }
            }
            return root;
        }

        #region IContainer members

        public Guid Id
        {
            get { return rootContainer.Id; }
        }

        public IIocContainer this[Guid id]
        {
            get { return rootContainer[id]; }
        }

        public bool IsRegistered<T>()
        {
            return rootContainer.IsRegistered<T>();
        }

        public bool IsRegistered<T>(string serviceName)
        {
            return rootContainer.IsRegistered<T>(serviceName);
        }

        public IIocDependency<T> CreateDependency<T>() where T : class
        {
            return new IocDependency<T>(rootContainer);
        }

        public T Resolve<T>(params object[] args)
        {
            // The using block ends the load pass even when the resolve throws.
            using (new UnitOfResolve())
            {
                return rootContainer.Resolve<T>(args);
            }
        }

        public object Resolve(Type serviceType, params object[] args)
        {
            using (new UnitOfResolve())
            {
                return rootContainer.Resolve(serviceType, args);
            }
        }

        public T Resolve<T>(string serviceName, params object[] args) where T : class
        {
            using (new UnitOfResolve())
            {
                return rootContainer.Resolve<T>(serviceName, args);
            }
        }

        public object Resolve(Type serviceType, string serviceName, params object[] args)
        {
            using (new UnitOfResolve())
            {
                return rootContainer.Resolve(serviceType, serviceName, args);
            }
        }

        public IIocContainerBuilder CreateContainer(Guid id)
        {
            return rootContainer.CreateContainer(id);
        }

        public void Register(Type component, Type service)
        {
            // The trace records component and service, then true for RegisterSingletone or false
            // for Register, plus the service name when one is given.
            Tracer.WriteInfoLine("RegisterInternal component=" + component.Name + ", service=" + service.FullName + ", false");
            rootContainer.Register(component, service);
        }

        public void RegisterSingletone(Type component, Type service)
        {
            Tracer.WriteInfoLine("RegisterInternal component=" + component.Name + ", service=" + service.FullName + ", true");
            rootContainer.RegisterSingletone(component, service);
        }

        public void RegisterSingletone(Type component, Type service, string serviceName)
        {
            Tracer.WriteInfoLine("RegisterInternal component=" + component.Name + ", service=" + service.FullName + ", true, " + serviceName);
            rootContainer.RegisterSingletone(component, service, serviceName);
        }

        public void Register(Type component, Type service, string serviceName)
        {
            Tracer.WriteInfoLine("RegisterInternal component=" + component.Name + ", service=" + service.FullName + ", false, " + serviceName);
            rootContainer.Register(component, service, serviceName);
        }

        #endregion

        #region IIocContainerHierarchyItem

        public IIocContainer Parent
        {
            // This service is the top of the hierarchy, so it reports no parent.
            get { return null; }
        }

        public ICollection<IIocContainer> GetChilden()
        {
            return rootContainer.GetChilden();
        }
        #endregion

        #region IDisposable members

        public void Dispose()
        {
            if (this.rootContainer != null)
            {
                this.rootContainer.Dispose();
            }
        }

        #endregion

        #region IService interface implementation

        public void Load()
        {
        }

        public void Unload()
        {
            // Unload and Dispose release the same root container.
            this.Dispose();
        }

        public void SaveToCache(System.IO.Stream stream)
        {
            // A new root replaces the current one before the modules load, and InitRootContainer
            // gives it its default native container first.
            Container container = new Container();

            InitRootContainer(container);

            Container modules = LoadModules();
            if (modules != null)
                container.RegisterContainer(modules);

            // Writes the root, including the registered module container, to the stream.
            container.SaveToCache(stream);
        }

        public void LoadFromCache(System.IO.Stream stream)
        {
            Container container = new Container();

            InitRootContainer(container);

            // The root is replaced and then filled from the stream without running any module
            // registration.
            container.LoadFromCache(stream);
        }

        public void DiscardLoadedData()
        {
            // Does nothing when no root exists yet.
            if (rootContainer != null)
                rootContainer.DiscardLoadedData();
        }

        #endregion

        protected void InitRootContainer(Container container)
        {
            // Every forwarding member uses whichever container was assigned here last.
            this.rootContainer = container;
            rootContainer.SetDefaultNativeContainer();
        }

    }
}
