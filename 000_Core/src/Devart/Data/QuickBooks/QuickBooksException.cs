using System;
using System.Data.Common;

namespace Devart.Data.QuickBooks
{
  /// <summary>
  /// The QuickBooks provider's error (099 QuickBooksConnection.WrapException and the commands throw
  /// it): the service's message, its fault type and the errors it listed.
  /// </summary>
  internal sealed class QuickBooksException : DbException
  {
    private readonly string faultType;
    private readonly FaultList errors;

    public QuickBooksException(string message)
      : this(message, (Exception)null)
    {
    }

    public QuickBooksException(string message, Exception innerException)
      : base(message, innerException)
    {
      errors = new FaultList();
    }

    public QuickBooksException(string message, string faultType, FaultList errors)
      : base(message)
    {
      this.faultType = faultType;
      this.errors = errors ?? new FaultList();
    }

    public string FaultType
    {
      get { return faultType; }
    }

    public FaultList Errors
    {
      get { return errors; }
    }
  }
}
