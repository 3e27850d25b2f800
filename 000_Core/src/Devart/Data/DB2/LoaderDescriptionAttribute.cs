using System;

namespace Devart.Data.DB2
{
  /// <summary>
  /// The DB2 provider's description by resource key (its connection, command, adapter, loader,
  /// data set and connection string properties): Devart.Common.ResourceKeyAttribute looks the key
  /// up in the assembly's resources and shows the key itself where none holds it.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Event)]
  internal class LoaderDescriptionAttribute : global::Devart.Common.ResourceKeyAttribute
  {
    public LoaderDescriptionAttribute(string key)
      : base(key)
    {
    }
  }
}
