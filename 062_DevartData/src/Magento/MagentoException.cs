/*
 * Provider exception for Magento failures. MagentoCommand.WrapException passes one through
 * unchanged and wraps any other exception, with its message, in a new one.
 */
using System;
using System.Reflection;
using System.Data.Common;
using System.Runtime.Serialization;

namespace Devart.Data.Magento
{
    /// <summary>
    /// Exception thrown when Magento returns warnings or errors.
    /// </summary>
    [Serializable]
    [Obfuscation]
    public sealed class MagentoException : DbException
    {
        internal MagentoException(string message, Exception innerException) : base(message, innerException)
        {
        }

		internal MagentoException(SerializationInfo si, StreamingContext context)
			: base(si, context)
		{
		}
    }
}
