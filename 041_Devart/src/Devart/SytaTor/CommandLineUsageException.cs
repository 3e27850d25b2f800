namespace Devart.SytaTor
{
	using System;
	using System.CodeDom.Compiler;
	using System.Resources;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Formatters;
	using System.Runtime.CompilerServices;
	using System.Security;
	using System.Security.Cryptography;
	using System.Security.Permissions;
	using System.Security.Principal;
	using System.Windows.Forms;
	using Devart;
	using System.Drawing.Design;
	using Microsoft.Win32;

	/// <summary>
	/// This exception indicates that command line arguments have incorrect format
	/// </summary>
	[Serializable]
	public sealed class CommandLineUsageException : Exception
	{
		#region Constructors

		/// <summary>
		/// Create exception object with empty message
		/// </summary>
		public CommandLineUsageException()
		{
		}

		/// <summary>
		/// Create exception object with specified message
		/// </summary>
		/// <param name="message">Message describing this exception</param>
		public CommandLineUsageException(String message)
			: base(message)
		{
		}

		/// <summary>
		/// Create exception object with specified message and inner exception
		/// </summary>
		/// <param name="message">Message describing this exception</param>
		/// <param name="innerException">Exception to be wrapped</param>
		public CommandLineUsageException(String message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Deserialization constructor that the runtime finds by reflection when rebuilding this
		/// Serializable exception; without it, deserializing fails. It can be private because the
		/// class is sealed. The base restores message and inner exception, and the class has no
		/// fields of its own to read back.
		/// </summary>
		private CommandLineUsageException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		#endregion
	}
}
