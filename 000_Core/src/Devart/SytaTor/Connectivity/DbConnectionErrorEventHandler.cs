using System;

namespace Devart.SytaTor.Connectivity
{
  public delegate void DbConnectionErrorEventHandler(object sender, Devart.SytaTor.Data.DbConnectionErrorEventArgs e);
}
