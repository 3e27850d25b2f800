using System;

namespace Devart.Data.PostgreSql
{
  /// <summary>Handles the end of an alerter's listening (PgSqlAlerter.Stopped).</summary>
  internal delegate void k(object sender, AlertStoppedEventArgs e);
}
