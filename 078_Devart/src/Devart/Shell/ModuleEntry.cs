/*
 * Holds the registration record for one module: its identity, its assembly location, its load
 * settings and the runtime result of loading it. Callers read most of this through IModuleInfo,
 * while the public fields remain writable by the module manager.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Resources;

using Devart.Shell.Collections;
using Devart.Shell.Utils;

namespace Devart.Shell
{
  #region ModuleEntry class

  sealed class ModuleEntry : IModuleInfo
  {
    private string name;
    private string assemblyName;
    private string codeBase;
    
    public Guid ModuleId = Guid.Empty;
    public string ClassName;
    public string DescriptionResource;
    private string description;
    public int LoadBehavior;
    public bool SkipLoading;

    public IModule Module;
    public Assembly Assembly;
    public bool AssemblyLoadingFailed;
    public bool ModuleLoadingFailed;
    public Exception LoadingFailedException;
    public bool Attached;
    public int LoadPriority;

    public ModuleEntry(Guid id)
    {
      ModuleId = id;
    }

    #region IModuleInfo members

    public Guid Id
    {
      get { return ModuleId; }
    }

    public string Name
    {
      get { return name; }
      set { name = value; }
    }

    public string Description
    {
      get 
      { 
        // The description is loaded lazily. The module manager is asked to load the assembly, and
        // the string is read from the resource named by DescriptionResource only if Assembly is
        // set afterwards. If loading leaves Assembly null, null is returned and the next read
        // tries again.
        if(description == null && !String.IsNullOrEmpty(DescriptionResource))
        {
          ((ModuleManager)ServiceManager.Modules).LoadModuleAssembly(this);
          if(Assembly != null)
            description = MiscUtils.GetStringResource(assemblyName, DescriptionResource);
        }
        return description;
      }
    }

    public string AssemblyName
    {
      get { return assemblyName; }
      set { assemblyName = value; }
    }

    public string CodeBase
    {
      get { return codeBase; }
      set { codeBase = value; }
    }
    

    #endregion
  }
  #endregion
}
