using System;

namespace Devart.Common.Devart.Data.SQLite1141465
{
  /// <summary>
  /// The SQLite provider's localized description (SQLiteConnection, SQLiteDump, SQLiteScript): the
  /// same lookup as the shim's attribute in 080 (a resource key, falling back to the text), under
  /// the namespace the SQLite files import.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Event)]
  internal class LocalizedDescriptionAttribute : SqlShim1294312.LocalizedDescriptionAttribute
  {
    public LocalizedDescriptionAttribute(string description)
      : base(description)
    {
    }
  }
}
