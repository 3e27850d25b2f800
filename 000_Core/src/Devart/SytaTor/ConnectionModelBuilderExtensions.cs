namespace Devart.SytaTor
{
  /// <summary>
  /// Chained setting of a connection model builder.
  /// </summary>
  public static class ConnectionModelBuilderExtensions
  {
    public static IConnectionModelBuilder SetConnectionString(this IConnectionModelBuilder builder, string connectionString)
    {
      builder.ConnectionString = connectionString;
      return builder;
    }
  }
}
