namespace Devart.Data.DB2
{
  /// <summary>The DB2 client's FitHighPrecisionType option (DB2ConnectionStringBuilder): whether decimals and DECFLOAT values wider than System.Decimal are read as decimals, doubles or strings; UnInitialized leaves it to the client.</summary>
  public enum DB2FitHighPrecisionType
  {
    UnInitialized,
    Decimal,
    Double,
    String
  }
}
