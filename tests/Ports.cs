using System;
using System.Threading;

namespace Tests
{
  // The stand-in services of one run each listen on a port that no other of that run had, so that a client's
  // kept-alive connection to a stopped service (whose open connections still answer) is never taken for one
  // that started later at the same port.
  internal static class Ports
  {
    static int last = 18000 + new Random().Next(4000);

    internal static int Next()
    {
      return Interlocked.Increment(ref last);
    }
  }
}
