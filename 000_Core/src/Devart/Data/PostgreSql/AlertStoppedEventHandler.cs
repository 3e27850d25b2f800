using System;

namespace Devart.Data.PostgreSql
{
  /// <summary>Handles the end of an alerter's listening (PgSqlAlerter.Stopped).</summary>
  internal delegate void AlertStoppedEventHandler(object sender, AlertStoppedEventArgs e);
}
