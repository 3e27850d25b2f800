namespace Devart.Data.MySql
{
  /// <summary>
  /// What a batch's last statement switches, as the statement preparer reports it with the
  /// statement's value (ResultOwner): nothing, the database (USE), or the charset (SET NAMES).
  /// </summary>
  internal enum StatementSwitchKind
  {
    a,
    b,
    c
  }
}
