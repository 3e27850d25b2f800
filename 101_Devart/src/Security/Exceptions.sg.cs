using System;

using System.Security.Permissions;

namespace Devart.Security
{
	/// <summary>
	/// Exception thrown by certificate classes
	/// </summary>
	internal class CryptoException : Exception
	{
    /// <summary>
		/// Default constructor - redirect to Exception default constructor
		/// </summary>
		public CryptoException() : base() {
		}

		/// <summary>
		/// Alternate constructor - pass the message through to the base class
		/// </summary>
		/// <param name="message"> exception message  </param>
		public CryptoException(string message) : base(message) {
		}

    /// <summary>
    /// Alternate constructor - pass the message through to the base class
    /// </summary>
    /// <param name="message"> exception message  </param>
    /// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
    public CryptoException(string message, Exception innerException)
      : base(message, innerException) {
    }
	}
}
