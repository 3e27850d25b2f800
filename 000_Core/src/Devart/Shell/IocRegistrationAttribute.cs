using System;
using System.ComponentModel.Composition;

namespace Devart.Shell
{
  /// <summary>
  /// Exports a module's registration (IIocModuleRegistration) to the MEF service; the IoC
  /// container service creates each one and lets it register its components. Feature names the
  /// product feature it belongs to, so that the MEF service lists it only where the feature is
  /// available.
  /// </summary>
  [MetadataAttribute]
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
  public sealed class IocRegistrationAttribute : ExportAttribute
  {
    public IocRegistrationAttribute()
      : base(typeof(IIocModuleRegistration))
    {
    }

    public string Feature { get; set; }

    /// <summary>
    /// The id of the IoC container that the registration fills (a data provider's, which its
    /// module reads through ServiceManager.GetContainer); the plug-in's own when none is given.
    /// </summary>
    public string ContainerId { get; set; }
  }
}
