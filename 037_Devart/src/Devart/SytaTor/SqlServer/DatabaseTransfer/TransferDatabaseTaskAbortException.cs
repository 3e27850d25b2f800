/*
 * Declares a serializable exception that holds no state of its own; each constructor passes its
 * message, inner exception or serialized data on to Exception.
 */
using System;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
	[Serializable]
	public class TransferDatabaseTaskAbortException : Exception
	{
		// Methods

		public TransferDatabaseTaskAbortException()
		{
		}

		public TransferDatabaseTaskAbortException(string message) : base(message)
		{
		}

		public TransferDatabaseTaskAbortException(string message, Exception inner) : base(message, inner)
		{
		}

		/// <summary>
		/// Deserialization calls this constructor to rebuild the base Exception fields from the
		/// serialized data.
		/// </summary>
		protected TransferDatabaseTaskAbortException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}
	}
}
