/*
 * A serializable DbException raised for Magento provider errors, carrying a message and an
 * optional inner exception, plus the constructor needed to rebuild it from serialization data.
 */
using System;

namespace Devart.Data.Magento
{
  [Serializable]
  internal sealed class MagentoException : System.Data.Common.DbException
  {
    internal MagentoException(string message, Exception innerException = null)
      : base(message, innerException)
    {
    }

    internal MagentoException(System.Runtime.Serialization.SerializationInfo si, System.Runtime.Serialization.StreamingContext context)
      : base(si, context)
    {
    }
  }
}
