using System;
 using System.Runtime.CompilerServices;
 using System.Runtime.Serialization;

namespace Devart.Shell
{
	/// <summary>
	/// A command line exception that specifies an exit code to exit with.
	/// </summary>
	public class CommandLineException : Exception
	{
		#region Constructors and destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CommandLineException"/> class.
		/// </summary>
		/// <param name="exitCode">The exit code.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CommandLineException(int exitCode)
		{
			// The exit code is carried alongside the exception so the command-line entry point can
			// return it; values are usually taken from CommandLineExitCodes.
			this.ExitCode = exitCode;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CommandLineException"/> class.
		/// </summary>
		/// <param name="exitCode">The exit code.</param>
		/// <param name="message">The message that describes the error.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CommandLineException(int exitCode, string message) : base(message)
		{
			this.ExitCode = exitCode;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CommandLineException"/> class.
		/// </summary>
		/// <param name="exitCode">The exit code.</param>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">The exception that is the cause of the current exception. If <paramref name="innerException"/> is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CommandLineException(int exitCode, string message, Exception innerException) : base(message, innerException)
		{
			this.ExitCode = exitCode;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CommandLineException"/> class.
		/// </summary>
		/// <param name="exitCode">The exit code.</param>
		/// <param name="info">Holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">Contains contextual information about the source or destination.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected CommandLineException(int exitCode, SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// The exit code is not restored from the serialization data; it comes only from the
			// caller's argument.
			this.ExitCode = exitCode;
		}

		#endregion Constructors and destructors

		#region Properties

		/// <summary>
		/// Gets the exit code for the command line.
		/// </summary>
		/// <value>The exit code.</value>
		public int ExitCode { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

		#endregion Properties
	}
}
