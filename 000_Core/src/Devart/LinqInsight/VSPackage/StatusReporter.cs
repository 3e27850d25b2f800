using System;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.LinqInsight.VSPackage
{
	/// <summary>
	/// Tells the user how a run went, on the status bar of the host when it has one.
	/// </summary>
	internal sealed class StatusReporter
	{
		private readonly IServiceProvider serviceProvider;

		internal StatusReporter(IServiceProvider serviceProvider)
		{
			this.serviceProvider = serviceProvider;
		}

		/// <summary>
		/// A notice, such as no method at the caret.
		/// </summary>
		internal void LbM8xpfAbK(string message)
		{
			Report(message);
		}

		/// <summary>
		/// An error, such as a failed precompilation.
		/// </summary>
		internal void Fqp8Lq4wYp(string message)
		{
			Report(message);
		}

		private void Report(string message)
		{
			var statusBar = serviceProvider.GetService(typeof(SVsStatusbar)) as IVsStatusbar;
			if (statusBar != null)
				statusBar.SetText(message);
		}
	}
}
