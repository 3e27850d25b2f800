using System;

namespace Devart.Shell.Common.OptionGroup
{
  /// <summary>
  /// Marks a property or field of an option group as stored: OptionGroup loads, saves, copies and
  /// resets the members that carry it.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
  public sealed class PersistentAttribute : Attribute
  {
    public PersistentAttribute()
    {
    }
  }
}
