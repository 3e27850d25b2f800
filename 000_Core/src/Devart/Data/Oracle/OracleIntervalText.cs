namespace Devart.Data.Oracle
{
  /// <summary>
  /// The server's character value (VARCHAR2, CHAR, LONG) as the provider hands it out, which no file holds:
  /// written from its callers (the value readers make it from the column's text; Data's serializer takes it
  /// where it takes a string).
  /// </summary>
  internal sealed class OracleIntervalText
  {
    private readonly string value;

    public OracleIntervalText(string value)
    {
      this.value = value;
    }

    public string Value { get { return value; } }

    public override string ToString()
    {
      return value;
    }
  }
}
