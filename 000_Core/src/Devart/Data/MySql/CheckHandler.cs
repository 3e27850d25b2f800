namespace Devart.Data.MySql
{
  /// <summary>
  /// Checks whether a watched table changed (the dependency monitor's check; its default compares
  /// the table's checksum).
  /// </summary>
  internal delegate bool CheckHandler(object sender, ChangeCheckContext e);
}
