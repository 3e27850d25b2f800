using System;

namespace Devart.Data.PostgreSql
{
  /// <summary>How a large object is opened: the server's INV_READ and INV_WRITE bits of lo_open.</summary>
  [Flags]
  internal enum AccessMode
  {
    Read = 0x40000,
    Write = 0x20000
  }
}
