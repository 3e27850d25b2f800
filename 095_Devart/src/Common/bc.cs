/*
 * Defines the base data-access exception, whose ToString returns only the message, and a
 * MySQL-specific subclass that passes its constructor arguments straight through to it.
 */
using System;

namespace Devart.Common
{
	/// <summary>
	/// Generic data access exception
	/// </summary>
	internal class ProviderException : Exception
	{
		protected ProviderException()
		{ }

		protected ProviderException(String message) : base(message)
		{ }

		protected ProviderException(String message, Exception exception) : base(message, exception)
		{ }

		public override String ToString()
		{
			return Message;
		}
	}
}

namespace Devart.Data.MySql
{
	internal partial class MySqlException : global::Devart.Common.ProviderException
	{
		internal MySqlException()
		{ }

		internal MySqlException(String message) : base(message)
		{ }

		internal MySqlException(String message, Exception exception) : base(message, exception)
		{ }
	}
}
