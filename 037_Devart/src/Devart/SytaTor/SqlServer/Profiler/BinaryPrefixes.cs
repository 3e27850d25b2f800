/*
 * Size units from B at 0 up to YB at 8.
 */
namespace Devart.SytaTor.SqlServer.Profiler
{
  internal enum BinaryPrefixes
  {
    B,
    KB,
    MB,
    GB,
    TB,
    PB,
    EB,
    ZB,
    YB
  }
}
