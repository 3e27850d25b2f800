using System;

namespace Devart.Data.MySql
{
  /// <summary>
  /// The MySQL provider's description by resource key (its command, command builder, data adapter,
  /// loader and data set): the key is looked up in the assembly's resources, and shown itself
  /// where none holds it (Devart.Common.ResourceKeyAttribute).
  /// </summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Event)]
  internal class LocalizedDescriptionAttribute : global::Devart.Common.ResourceKeyAttribute
  {
    public LocalizedDescriptionAttribute(string key)
      : base(key)
    {
    }
  }
}
