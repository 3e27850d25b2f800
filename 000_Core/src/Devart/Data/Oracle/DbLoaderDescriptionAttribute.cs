using System;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The Oracle loader's description by resource key (OracleDbLoader), which no file holds: as DB2's
  /// LoaderDescriptionAttribute, the key is looked up in the assembly's resources and shown itself where
  /// none holds it (Devart.Common.ResourceKeyAttribute).
  /// </summary>
  [AttributeUsage(AttributeTargets.Class)]
  internal class DbLoaderDescriptionAttribute : global::Devart.Common.ResourceKeyAttribute
  {
    public DbLoaderDescriptionAttribute(string key)
      : base(key)
    {
    }
  }
}
