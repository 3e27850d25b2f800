using System;
using System.ComponentModel.Composition;

namespace Devart.Shell
{
  /// <summary>
  /// Exports an option group (IOptionGroup) to the MEF service under its group name; Feature names
  /// the product feature it belongs to, so that the MEF service lists it only where the feature is
  /// available.
  /// </summary>
  [MetadataAttribute]
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
  public sealed class OptionGroupAttribute : ExportAttribute
  {
    public OptionGroupAttribute()
      : base(typeof(IOptionGroup))
    {
    }

    public string Name { get; set; }

    public string Feature { get; set; }
  }
}
