using System;

namespace Devart.Data.MySql
{
  /// <summary>A handler of a MySQL connection's session events (AttachSessionHandler).</summary>
  internal delegate void SessionEventHandler(object sender, EventArgs e);
}
