namespace Devart.SytaTor
{
  /// <summary>How a data reader's column is fetched (ProviderTypesMap.GetFetchType).</summary>
  public enum ReaderReturnType
  {
    /// <summary>The provider's own value, cached with the row.</summary>
    Value,

    /// <summary>The provider's SQL type (SqlDecimal, a user defined type), cached with the row.</summary>
    SqlType,

    /// <summary>The value as text.</summary>
    String,

    /// <summary>Read when shown and not cached (sql_variant).</summary>
    NotCached
  }
}
