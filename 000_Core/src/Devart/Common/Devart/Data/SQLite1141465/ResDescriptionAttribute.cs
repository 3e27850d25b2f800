using System;

namespace Devart.Common.Devart.Data.SQLite1141465
{
  /// <summary>
  /// The SQLite provider's localized description under the name SQLiteCommand uses: the
  /// same lookup as LocalizedDescriptionAttribute (a resource key, falling back to the text).
  /// </summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Event)]
  internal class ResDescriptionAttribute : SqlShim1294312.LocalizedDescriptionAttribute
  {
    public ResDescriptionAttribute(string description)
      : base(description)
    {
    }
  }
}
