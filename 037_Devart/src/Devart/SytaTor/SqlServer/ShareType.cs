/*
 * Share kinds 0 to 3, plus Special as the int sign bit 0x80000000.
 */
using System;

namespace Devart.SytaTor.SqlServer
{
  [Flags]
  internal enum ShareType
  {
    Disk = 0,
    Printer = 1,
    Device = 2,
    IPC = 3,
    Special = unchecked((int)0x80000000)
  }
}
