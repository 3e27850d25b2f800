using System;

namespace Devart.SytaTor.Connectivity
{
  public delegate void DbConnectionErrorEventHandler(object sender, EventArgs e);
}
