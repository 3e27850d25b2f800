namespace Devart.Data.PostgreSql
{
  /// <summary>Handles an error of the notification monitor's listener (its Error event).</summary>
  internal delegate void PoolScope(object sender, ExceptionEventArgs e);
}
