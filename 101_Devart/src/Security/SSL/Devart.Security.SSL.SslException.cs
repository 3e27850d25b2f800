/*
 * Security exception that also carries the AlertDescription chosen where it is thrown, read back
 * with GetAlert, and can wrap the underlying cause.
 */
using System;
using Devart.Common;

namespace Devart.Security.SSL
{
  internal class SslException : SecurityException
  {
    private AlertDescription alert;

    public SslException(AlertDescription alert, string message)
      : this((Exception) null, alert, message)
    {
    }

    public SslException(Exception innerException, AlertDescription alert, string message)
      : base(message, innerException)
    {
      this.alert = alert;
    }

    public AlertDescription GetAlert()
    {
      return this.alert;
    }
  }
}
