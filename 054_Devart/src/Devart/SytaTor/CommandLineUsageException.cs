/*
 * Defines a sealed, serializable exception whose constructors pass the message, inner exception or
 * serialization data straight to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Devart.SytaTor
{
	[Serializable]
	public sealed class CommandLineUsageException : Exception
	{
		#region Constructors
		public CommandLineUsageException() 
			: base()
		{
		}

		public CommandLineUsageException(string message) 
			: base(message)
		{
		}

		public CommandLineUsageException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Binary deserialization locates this constructor by its signature, so it can stay private
		/// in a sealed class.
		/// </summary>
		private CommandLineUsageException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
		#endregion
	}
}
