using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Devart.Shell
{
	/// <summary>
	/// Defines application exit codes.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames", Justification = "Unchanged to not break compatibility.")]
	public class CommandLineExitCodes
	{
		#region Constants and fields

		/// <summary>
		/// Argument parsing and/or command procssing succeeded.
		/// </summary>
		public const int Success = 0;
		
		/// <summary>
		/// An unhandled exception was thrown.
		/// </summary>
		public const int UnhandledException = 1;

        /// <summary>
        /// Ctrl-Break was pressed during argument parsing and/or command processing.
        /// </summary>
        public const int CtrlBreak = 2;

		/// <summary>
		/// Argument parsing and/or command processing failed.
		/// </summary>
		public const int Failed = 3;

		/// <summary>
		/// A usage error occurred during argument parsing and/or command processing.
		/// </summary>
		public const int UsageError = 10;

		/// <summary>
		/// A command line argument was specified more than once.
		/// </summary>
		[SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed. Suppression is OK here.")]
		public const int IllegalArgumentDuplication = 11;

		/// <summary>
		/// An unsatisfied command line argument dependency exists.
		/// </summary>
		[SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed. Suppression is OK here.")]
		public const int UnsatisfiedAgrumentDependency = 12;

		/// <summary>
		/// A command line argument was out of range.
		/// </summary>
		[SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed. Suppression is OK here.")]
		public const int ArgumentValueOutOfRange = 13;

		/// <summary>
		/// A command line argument had an arithmetic overvlow.
		/// </summary>
		[SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed. Suppression is OK here.")]
		public const int ArgumentValueOverflow = 14;

		/// <summary>
		/// Argument parsing and/or command processing failed due to an invalid value specified in the command line argument.
		/// </summary>
		public const int InvalidArgumentValue = 15;

		/// <summary>
		/// An expired trial ended with command execution.
		/// </summary>
		public const int TrialExpired = 20;

		#endregion Constants and fields

		#region Constructors and destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CommandLineExitCodes"/> class.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CommandLineExitCodes()
		{
		}

		#endregion Constructors and destructors
	}
}
