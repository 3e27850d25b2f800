/*
 * An application exception that carries a message and a flag marking it critical; the flag is
 * fixed at construction and read through IsCritical.
 */
using System;

namespace Devart.Shell
{
  [Serializable]
  public class MessageException : ApplicationException
  {
    /// <summary>
    /// Stays false unless one of the constructors taking a bool sets it.
    /// </summary>
    private bool isCritical;

    public MessageException()
      : base()
    { }
    public MessageException(string message)
      : base(message)
    { }
        public MessageException(string message, bool isCritical)
      : this(message)
    {
      this.isCritical = isCritical;
    }
    public MessageException(string message, Exception innerException)
      : base(message, innerException)
    { }
    public MessageException(string message, Exception innerException, bool isCritical)
      : this(message, innerException)
    {
      this.isCritical = isCritical;
    }

    public bool IsCritical
    {
      get
      {
        return this.isCritical;
      }
    }
  }
}
