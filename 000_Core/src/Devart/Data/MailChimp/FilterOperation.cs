using System;

namespace Devart.Data.MailChimp
{
  /// <summary>
  /// The filters the service runs on a field (MailChimpField.SupportedFilterOperation), as flags:
  /// QueryRewriter sends a WHERE condition to the service only when the field has the flag of its
  /// operator (b, c, d and e are the flags under the names that QueryRewriter reads).
  /// </summary>
  [Flags]
  internal enum FilterOperation
  {
    None = 0,
    Equal = 1,
    GreaterThanOrEqual = 2,
    LessThanOrEqual = 4,
    GreaterThan = 8,
    LessThan = 16,
    Equality = Equal,
    GreaterOrEqual = GreaterThanOrEqual,
    Range = GreaterThanOrEqual | LessThanOrEqual,
    Comparison = GreaterThan | LessThan | GreaterThanOrEqual | LessThanOrEqual,
    b = Equal,
    c = GreaterThanOrEqual,
    d = LessThanOrEqual,
    e = GreaterThan
  }
}
