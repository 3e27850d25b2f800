using System;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// The PostgreSQL provider's localized description (its alerter, loader, dump, data table and
  /// connection string properties): the same lookup as the shim's attribute in 080 (a resource key,
  /// falling back to the text), under the namespace the provider's files stand in.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Event)]
  internal class LocalizedDescriptionAttribute : global::Devart.Common.Devart.Data.SqlShim1294312.LocalizedDescriptionAttribute
  {
    public LocalizedDescriptionAttribute(string description)
      : base(description)
    {
    }
  }
}
