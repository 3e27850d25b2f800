using Devart.Shell.Utils;

namespace Devart.Shell.Vs.Debugging
{
	/// <summary>
	/// Holds the debugger options.
	/// </summary>
	internal sealed class DebuggerOptionGroup : SimpleOptionGroup
	{
		/// <summary>
		/// Both options start as false, so the debugger keeps asking in both cases until they are
		/// turned on.
		/// </summary>
		public DebuggerOptionGroup() : 
				base()
		{
			//option - do not ask when debugging unsaved project
			AddOption("DebugContinueWithoutSaving", false);

			//option - do not ask whether to restart modified project
			AddOption("DebugSaveAndRestart", false);
		}
	}
}
