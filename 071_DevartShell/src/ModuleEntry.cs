/*
 * Holds the load state and descriptive data of one module, identified by the Guid given at
 * construction. Every setter is internal, so outside code only reads the entry. Code in this
 * assembly records the assembly, the module instance, the attach state, the skip flag, the failure
 * flags and the failure exception.
 */
using System;
using System.Reflection;

namespace Devart.Shell
{
  internal sealed class ModuleEntry: IModuleInfo
  {
    /// <summary>
    /// Only Id is set here; every other property starts at its default (false, null or 0) until it
    /// is assigned.
    /// </summary>
    public ModuleEntry(Guid id)
    {
      Id = id;
    }

    public bool SkipLoading
    {
      get;
      internal set;
    }

    public IModule Module
    {
      get;
      internal set;
    }

    public Assembly Assembly
    {
      get;
      internal set;
    }

    public bool AssemblyLoadingFailed
    {
      get;
      internal set;
    }

    public bool ModuleLoadingFailed
    {
      get;
      internal set;
    }

    public Exception LoadingFailedException
    {
      get;
      internal set;
    }

    public bool Attached
    {
      get;
      internal set;
    }

    #region IModuleInfo Members

    public string ClassName
    {
      get;
      internal set;
    }

    public string DescriptionResource
    {
      get;
      internal set;
    }

    public int LoadBehavior
    {
      get;
      internal set;
    }

    public Guid Id
    {
      get;
      internal set;
    }

    public string Name
    {
      get;
      internal set;
    }

    public string AssemblyName
    {
      get;
      internal set;
    }

    public string CodeBase
    {
      get;
      internal set;
    }
    #endregion
  }
}
