using System;

namespace Devart.Shell.Common
{
  /// <summary>
  /// Marks a shell module class with its id (the module's key in the installer's data), whether the shell loads it
  /// at its start, and the feature it needs to be loaded.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
  public sealed class ModuleAttribute : Attribute
  {
    public ModuleAttribute(string id, bool autoLoad)
    {
      Id = new Guid(id);
      AutoLoad = autoLoad;
    }

    public Guid Id { get; }

    public bool AutoLoad { get; }

    public string Feature { get; set; }
  }
}
