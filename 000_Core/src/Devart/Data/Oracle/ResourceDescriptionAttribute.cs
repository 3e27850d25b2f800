using System;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The Oracle provider's description by resource key (its script and trace components), which no file
  /// holds: as the MySQL provider's, the key is looked up in the assembly's resources and shown itself
  /// where none holds it (Devart.Common.ResourceKeyAttribute).
  /// </summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Event)]
  internal class ResourceDescriptionAttribute : global::Devart.Common.ResourceKeyAttribute
  {
    public ResourceDescriptionAttribute(string key)
      : base(key)
    {
    }
  }
}
