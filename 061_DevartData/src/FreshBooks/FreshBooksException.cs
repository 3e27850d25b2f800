using System;
using System.Data.Common;
using System.Reflection;
using System.Runtime.Serialization;

namespace Devart.Data.FreshBooks
{
  /// <summary>
  /// An exception thrown by FreshBooksConnection in situations 
  /// when the FreshBooks API call completed with error.
  /// </summary>
  [Serializable]
  [Obfuscation]
  public sealed class FreshBooksException : DbException
  {
    #region Private

    private string faultCode = null;

    #endregion

    #region Internal methods

    internal FreshBooksException(string message, Exception innerException)
      : base(message, innerException)
    {
    }

    /// <summary>
    /// Only this constructor sets Code. The other two leave it null, including the serialization
    /// constructor, since faultCode is not read back from SerializationInfo.
    /// </summary>
    internal FreshBooksException(string message, string code)
      : base(message)
    {
      Code = code;
    }

    internal FreshBooksException(SerializationInfo si, StreamingContext context)
      : base(si, context)
    {
    }

    #endregion

    #region Public properties

    /// <summary>
    /// Returns error code.
    /// </summary>
    public string Code
    {
      get
      {
        return faultCode;
      }
      // The private setter keeps the code fixed once the exception is constructed.
      private set
      {
        faultCode = value;
      }
    }
    #endregion
  }
}
