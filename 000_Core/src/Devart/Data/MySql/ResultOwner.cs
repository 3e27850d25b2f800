namespace Devart.Data.MySql
{
  /// <summary>
  /// The value that a batch's USE or SET NAMES statement switches to (the database or the
  /// charset name, unquoted), and which of the two it is; a result set keeps it as its owner.
  /// </summary>
  internal class ResultOwner
  {
    private readonly string value;
    private readonly StatementSwitchKind kind;

    public ResultOwner(string value, StatementSwitchKind kind)
    {
      this.value = value;
      this.kind = kind;
    }

    public string GetValue()
    {
      return value;
    }

    public StatementSwitchKind GetKind()
    {
      return kind;
    }
  }
}
