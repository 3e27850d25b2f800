/*
 * Exposes the shell's IoC container as a service by delegating queries, resolution and
 * registration to a wrapped IocContainer.Container. That container is assigned only by
 * CreateContainer(Container), which SaveToCache and LoadFromCache call, so the delegating members
 * need one of those to have run first. SaveToCache also builds a container from the MEF-exported
 * IIocModuleRegistration types and nests it inside the main one before writing the cache. Every
 * Resolve overload runs inside a ModuleContainerGuard, which brackets resolution with the module
 * manager's BeginLoad and EndLoad.
 */
namespace Devart.Shell {
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using Devart.Shell.Common;
	using Devart.Shell.Common.Utils;
	using Devart.Shell.IocContainer;

	internal class IocContainerService : IIocContainer, IIocContainerBuilder, IDisposable, IService, ICacheable, IIocContainerHierarchyItem
	{
		public IocContainerService()
		{
		}
		/// <summary>
		/// Null until CreateContainer(Container) runs; Id, the indexer, IsRegistered, Resolve,
		/// registration and GetChilden all dereference it.
		/// </summary>
		private IocContainer.Container container;

		private Container CreateNatives()
		{
			// The cast throws InvalidCastException if the registered IMefService is not a
			// MefService.
			var mefService = (MefService)ServiceManager.GetService<IMefService>();
			var exports = mefService.GetExports<IIocModuleRegistration>();
			// The native container takes the MEF service's Id and is created with no parent.
			var container = new IocContainer.Container(mefService.Id, (Container)null);
			if (exports != null) {
				foreach(var item in exports) {
					Type moduleType = Type.GetType(item.Type);
					// Export type names that Type.GetType cannot resolve are traced and skipped;
					// types without a public parameterless constructor are skipped without a
					// trace.
					if (moduleType == null) {
						Tracer.WriteInfoLine(string.Format("IocContainerService::LoadModules type is null:'{0}'.", item.Type));
						continue;
					}
					var moduleContructor = moduleType.GetConstructor(Type.EmptyTypes);
					if (moduleContructor != null) {
						IIocModuleRegistration module = (IIocModuleRegistration)moduleContructor.Invoke(new object[0]);
						Tracer.WriteInfoLine("IocContainerService::LoadModules: '{0}'", moduleType.AssemblyQualifiedName);
						module.Register(container);
					}
				}
			}
			return container;
		}

		/// <summary>
		/// Marks a module-loading scope for the duration of a resolve.
		/// </summary>
		private class ModuleContainerGuard : IDisposable {
			private bool disable = false;
			private IModuleManagerShell moduleMamanger;

			public ModuleContainerGuard()
			{
				this.moduleMamanger = ServiceManager.Modules as IModuleManagerShell;
				if (this.moduleMamanger != null) {
					this.disable = this.moduleMamanger.BeginLoad();
				}
			}

			public void Dispose()
			{
				// EndLoad runs only when BeginLoad returned true, so a guard that did not begin a
				// load never ends one.
				if (this.disable) {
					this.moduleMamanger.EndLoad();
				}
			}
		}
		#region IIocContainer Memebers

		/// <see cref="Devart.Shell.IIocContainer.Id" />.
		public Guid Id
		{
			get
			{
				return this.container.Id;
			}
		}

		/// <see cref="Devart.Shell.IIocContainer.Item" />.
		public IIocContainer this[Guid containerId]
		{
			get
			{
				return this.container[containerId];
			}
		}

		/// <see cref="Devart.Shell.IIocContainer.IsRegistered{T}" />.
		public bool IsRegistered<T>()
		{
			return this.container.IsRegistered<T>();
		}
		/// <seealso cref="IIocContainer.IsRegistered{T}(string)"/>
		public bool IsRegistered<T>(string name)
		{
			return this.container.IsRegistered<T>(name);
		}

		public IIocDependency<TServce> CreateDependency<TServce>() where TServce : class
		{
			return new IocDependency<TServce>(this.container);
		}

		public TService Resolve<TService>(params object[] args)
		{
			// The using block disposes the guard, ending the load scope, whether Resolve returns
			// or throws.
			using (new ModuleContainerGuard()) {
				return IocContainerExtentions.Resolve<TService>((IIocContainer)this.container, args);
			}
		}

		/// <see cref="Devart.Shell.IIocContainer.Resolve(Type,object[])" />.
		public object Resolve(Type type, params object[] args)
		{
			using(new ModuleContainerGuard()) {
				return this.container.Resolve(type, args);
			}
		}

		/// <see cref="Devart.Shell.IIocContainer.Resolve{UService}(string)" />.
		public UService Resolve<UService>(string name, params object[] args)
			where UService : class
		{
			using(new ModuleContainerGuard()) {
				return this.container.Resolve<UService>(name, args);
			}
		}
		public object Resolve(Type type, string name, params object[] args)
		{
			using(new ModuleContainerGuard()) {
				return this.container.Resolve(type, name, args);
			}
		}
		/// <see cref="Devart.Shell.IIocContainer.CreateContainer" />.
		public IIocContainerBuilder CreateContainer(Guid id)
		{
			return this.container.CreateContainer(id);
		}

		/// <see cref="Devart.Shell.IIocContainer.Register(Type,Type)" />.
		public void Register(Type component, Type service)
		{
			// A null component or service throws NullReferenceException here, before anything
			// reaches the container.
			Tracer.WriteInfoLine("RegisterInternal component=" + component.Name + ", service=" + service.FullName + ", false");
			this.container.Register(component, service);
		}

		/// <see cref="Devart.Shell.IIocContainer.RegisterSingletone(Type,Type)" />.
		public void RegisterSingletone(Type component, Type service)
		{
			Tracer.WriteInfoLine("RegisterInternal component=" + component.Name + ", service=" + service.FullName +  ", true");
			this.container.RegisterSingletone(component, service);
		}
		public void RegisterSingletone(Type component, Type service, string name) {
			Tracer.WriteInfoLine("RegisterInternal component=" + component.Name + ", service=" + service.FullName + ", true, " + name);
			this.container.RegisterSingletone(component, service, name);
		}
		public void Register(Type component, Type service, string name) {
			Tracer.WriteInfoLine("RegisterInternal component=" + component.Name + ", service=" + service.FullName + ", false, " + name);
			this.container.Register(component, service, name);
		}
		#endregion

		#region IIocContainerHierarchyItem members
		public IIocContainer Parent {
			// Always null, since this service is treated as the root of the container hierarchy.
			get { return null; }
		}

		public ICollection<IIocContainer> GetChilden()
		{
			return this.container.GetChilden();
		}
		#endregion

		public void Dispose()
		{
			// Disposing leaves the field assigned; Unload simply calls Dispose.
			if (this.container != null) {
				this.container.Dispose();
			}
		}

		#region IService Members
		/// <see cref="Devart.Shell.IService.Load" />.
		public void Load()
		{
		}

		/// <see cref="Devart.Shell.IService.Unload" />.
		public void Unload()
		{
			this.Dispose();
		}
		#endregion

		#region ICachable members
		public void SaveToCache(System.IO.Stream cacheStream) {
			Container mainContainer = new Container();
			// The new container becomes this.container before the native modules are added, so it
			// is the one that receives the nested native container.
			this.CreateContainer(mainContainer);

			Container nativeContainer = this.CreateNatives();
			if (nativeContainer != null) {
				mainContainer.RegisterContainer(nativeContainer);
			}

			// The whole tree, including the nested native container, is written in one call.
			mainContainer.SaveToCache(cacheStream);
		}

		public void LoadFromCache(System.IO.Stream cacheStream) {
			Container mainContainer = new Container();
			// No native modules are registered here; the container gets only what the stream
			// holds.
			CreateContainer(mainContainer);

			mainContainer.LoadFromCache(cacheStream);
		}

		public void DiscardLoadedData() {
			if (this.container != null) {
				this.container.DiscardLoadedData();
			}
		}
		#endregion
		protected void CreateContainer(Container container)
		{
			this.container = container;
			// The field is assigned before SetDefaultNativeContainer, so the container is already
			// in place when that call runs.
			this.container.SetDefaultNativeContainer();
		}
	}
}
