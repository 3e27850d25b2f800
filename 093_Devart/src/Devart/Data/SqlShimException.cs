/*
 * Abstract base for driver database exceptions. IsFatal can be set only by subclasses; DbLoader
 * rethrows fatal instances instead of recording them against a row.
 */
using System;
using System.Data.Common;
using System.Xml.Schema;
using System.Runtime.Serialization;

namespace Devart.Data
{
  #region Exceptions

  [Serializable]
  internal abstract class SqlShimException : DbException
  {
    #region Serialization
    internal SqlShimException(string message, Exception innerException) : base(message, innerException) 
    {
    }

    internal SqlShimException(SerializationInfo si, StreamingContext context) : base(si, context) { }

    #endregion

    #region Properties

    public bool IsFatal { get; protected set; }

    #endregion
  }
  #endregion
}
