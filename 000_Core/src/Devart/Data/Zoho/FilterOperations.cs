using System;

namespace Devart.Data.Zoho
{
  /// <summary>
  /// The filters the service runs on a field (ColumnMetadata.SupportedFilterOperation), as flags:
  /// the select rewriter sends a WHERE condition to the service only when the column has the flag
  /// of its operator. The schema loader names none (a) and equality (b).
  /// </summary>
  [Flags]
  internal enum FilterOperations
  {
    None = 0,
    Equals = 1,
    GreaterThanOrEquals = 2,
    a = None,
    b = Equals
  }
}
