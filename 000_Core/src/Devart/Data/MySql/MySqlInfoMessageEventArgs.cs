using System;

namespace Devart.Data.MySql
{
  /// <summary>A server's note or warning (SHOW WARNINGS' Code and Message) for InfoMessage.</summary>
  internal class MySqlInfoMessageEventArgs : EventArgs
  {
    public int Code { get; set; }

    public string Message { get; set; }
  }
}
