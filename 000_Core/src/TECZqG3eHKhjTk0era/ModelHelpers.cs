using System.Data;

namespace TECZqG3eHKhjTk0era
{
  /// <summary>028's loaders' row helpers: DataReaderHelper under the name they call.</summary>
  internal static class ModelHelpers
  {
    /// <summary>A column's value, or the default where it is NULL.</summary>
    public static T GetValueOrDefault<T>(IDataReader reader, string column, T defaultValue)
    {
      return DataReaderHelper.GetValueOrDefault(reader, column, defaultValue);
    }
  }
}
