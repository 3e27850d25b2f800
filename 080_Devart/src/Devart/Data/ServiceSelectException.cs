/*
 * Exception type that CommandBase rethrows unchanged instead of converting.
 */
using System;

namespace Devart.Data
{
  internal class ServiceSelectException : Exception
  {
    public ServiceSelectException()
      : base("Select statement cannot be directly executed by service.")
    {
    }
  }
}
