namespace Devart.Data.Oracle
{
  /// <summary>097's OracleDataTable's AccessMode, handed on to its reader; Default is what a table starts with.</summary>
  public enum SchemaMode
  {
    Default
  }
}
