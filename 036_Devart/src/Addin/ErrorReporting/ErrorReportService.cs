/*
 * Decides which unhandled exceptions reach the base error report. A report is shown when one was
 * requested, or when the exception is a ShowSystemInfoException or belongs to this add-in. An
 * exception belongs to the add-in when it, or any exception in its inner chain, has a stack trace
 * containing "Devart" and an assembly version suffix matching this assembly's.
 */
using System;
using System.Text.RegularExpressions;
using Devart.Shell;
using Devart.Shell.ErrorReport;

namespace Addin.ErrorReporting {
	class ErrorReportService : UnhandledExceptionBaseHelper {
		protected override void ShowErrorReport(object sender, Exception exception, bool isTerminating, bool showMessage, bool sendReport, int exitCode, string additionalStack) {
			if (sendReport || IsThisAddinException(exception))
				base.ShowErrorReport(sender, exception, isTerminating, showMessage, sendReport, exitCode, additionalStack);
		}

		private bool IsThisAddinException(Exception exception) {
			bool addinException = exception is ShowSystemInfoException;
			while (!addinException && exception != null && !String.IsNullOrEmpty(exception.StackTrace)) {
				addinException = exception.StackTrace.Contains("Devart") && GetVersionNumber(exception.GetType().Assembly.GetName().Name) == GetVersionNumber(GetType().Assembly.GetName().Name);
				exception = exception.InnerException;
			}
			return addinException;
		}

		private string GetVersionNumber(string resourceAssemblyName) {
			// Captures a trailing ".r" plus digits, for example "Name.r12" gives ".r12"; names
			// without that ending give an empty match and so compare equal to each other.
			return Regex.Match(resourceAssemblyName, @"(\.r\d*)?$").Groups[0].Value;
		}
	}
}
