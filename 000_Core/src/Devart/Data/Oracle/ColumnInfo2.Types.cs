namespace Devart.Data.Oracle
{
  /// <summary>
  /// The slot fields that stand on 097's types (built with 097): the slot's own type, for which a value
  /// reader of the slot is made (OracleLobLocator's binds leave it null), and the kind that the bind
  /// describe reads from protocol 12 on (BindRequest), which nothing else reads.
  /// </summary>
  internal partial struct ColumnInfo2
  {
    public OracleTypeInfo ad;
    public el ae;
  }
}
