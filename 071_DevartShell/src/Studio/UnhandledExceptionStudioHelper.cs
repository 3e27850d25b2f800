/*
 * Routes unhandled-exception reports: a console-type shell gets the console report with its
 * product info, and every other shell uses the base report.
 */
using System;
using Devart.Shell.ErrorReport;
using Devart.Shell;
using Devart.Common;

namespace Devart.Shell.Studio
{
	internal sealed class UnhandledExceptionStudioHelper : UnhandledExceptionBaseHelper
	{
		private StudioShell shell;

		public UnhandledExceptionStudioHelper(StudioShell shell)
		{
			this.shell = shell;
			// Runs after the shell is stored, since reports read the shell.
			Init();
		}

		protected override void ShowErrorReport(object sender, Exception ex, bool terminating, bool fatal, bool showMessage,
			int exceptionPlace, string additionalStack)
		{
			if (shell.IdeType == IdeType.Console)
			{
				ShowErrorReportInConsoleMode(sender, ex, terminating, fatal, showMessage, exceptionPlace, shell.ProductInfo, additionalStack);
				return;
			}

			base.ShowErrorReport(sender, ex, terminating, fatal, showMessage, exceptionPlace, additionalStack);
		}
	}
}
