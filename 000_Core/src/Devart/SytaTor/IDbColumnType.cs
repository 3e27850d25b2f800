namespace Devart.SytaTor
{
  /// <summary>A provider's type of a column, as its types map reads it from a reader's schema row.</summary>
  public interface IDbColumnType
  {
    /// <summary>The type's name (without its length, precision and scale).</summary>
    string Name { get; }

    bool IsDateTime { get; }

    bool IsDateTimeOffset { get; }

    /// <summary>The type as a column definition writes it, with its length, precision and scale.</summary>
    string GetTypeString();
  }
}
