using EnvDTE;

namespace Devart.LinqInsight.VSPackage
{
	/// <summary>
	/// What the package shows of the host's own windows.
	/// </summary>
	internal sealed class ViewState
	{
		private readonly DTE dte;

		internal ViewState(DTE dte)
		{
			this.dte = dte;
		}

		/// <summary>
		/// The build failed: the Error List is brought up with the build's errors.
		/// </summary>
		internal void sSaTC6NTLR()
		{
			if (dte != null)
				dte.ExecuteCommand("View.ErrorList", string.Empty);
		}
	}
}
