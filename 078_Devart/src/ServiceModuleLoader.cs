/*
 * Before deferring to the base loader, asks the service provider for the module's ID whenever that
 * module is not yet loaded.
 */
using System;
using Devart.Shell;
using Devart.Shell.Vs;
internal sealed class ServiceModuleLoader : ModuleLoaderBase
{
  public Devart.Shell.Vs.IVsServiceProvider ServiceProvider;
  public ServiceModuleLoader(Devart.Shell.Vs.IVsServiceProvider serviceProvider) {
    ServiceProvider=serviceProvider;
  }
  public override Devart.Shell.IModule LoadModule(Guid moduleId) {
    if (!IsModuleLoaded(moduleId)) {
      // The returned service object is not kept.
      ServiceProvider.GetService(moduleId);
    }
    return base.LoadModule(moduleId);
  }
}
