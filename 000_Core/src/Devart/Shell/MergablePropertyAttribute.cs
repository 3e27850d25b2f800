using System;

namespace Devart.Shell
{
  /// <summary>
  /// Joins a boolean option with the option that holds its value: the options page shows them as
  /// one row, whose extra value (PropertyName) is edited by the value option's editor.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
  public sealed class MergablePropertyAttribute : Attribute
  {
    public MergablePropertyAttribute(string propertyName)
    {
      PropertyName = propertyName;
    }

    public string PropertyName { get; private set; }
  }
}
