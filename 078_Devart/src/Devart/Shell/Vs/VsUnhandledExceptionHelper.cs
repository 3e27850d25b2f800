/*
 * Screens unhandled exceptions before any further reporting. Non-Exception objects yield false,
 * and an exception whose hash matches the one last recorded in a named shared memory slot yields
 * true. With third-party handling on, and when CheckMembership rejects both sender and exception,
 * the user sees a message, the checkbox choice is saved, a report may be sent, and a terminating
 * exception ends the process.
 */
using System;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell.ErrorReport;

namespace Devart.Shell.Vs
{
	#region UnhandledExceptionHelper

	/// <summary> 
	/// The helper class, which provides handling for Unhandled Exceptions. 
	/// </summary> 
	internal sealed class VsUnhandledExceptionHelper : UnhandledExceptionBaseHelper
	{
		private MemoryMappedFile lastErrorFile;

		protected override bool PreProcessException(object sender, UnhandledExceptionEventArgs e)
		{
			Exception exception = e.ExceptionObject as Exception;

			if (exception == null)
				return false;

			if (IsAlreadyReported(exception))
				return true;

			if (HandleThirdPartyException(sender, exception, e.IsTerminating))
			{
				fatalErrorReported = true;
				if (e.IsTerminating)
				{
					// A terminating exception ends the current process with exit code 0; otherwise
					// true is returned.
					UnsafeNativeMethods.TerminateProcess(UnsafeNativeMethods.GetCurrentProcess(), 0);
				}
				else
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Compares the exception's hash code with the stored int, then always writes the new hash
		/// in finally. Example: a first call with hash 42 stores 42, and a repeat then reads 42 and
		/// returns true. A failed read returns false but still stores the hash.
		/// </summary>
		private bool IsAlreadyReported(Exception c)
		{
			if (lastErrorFile == null)
				lastErrorFile = MemoryMappedFile.CreateOrOpen("devart.error", Marshal.SizeOf(typeof(int)));

			MemoryMappedViewAccessor e = lastErrorFile.CreateViewAccessor();
			int i;
			int m = c.GetHashCode();
			try
			{
				e.Read(0, out i);
				return m == i;
			}
			catch
			{
				return false;
			}
			finally
			{
				e.Write(0, m);
				e.Dispose();
			}
		}

		private static bool HandleThirdPartyException(object sender, Exception exception, bool terminating)
		{
			bool HandleThirdPartyExceptions = (bool)ServiceManager.Options.GetValue("Shell", "HandleThirdPartyExceptions");
			if (HandleThirdPartyExceptions && !ErrorHandlerBase.CheckMembership(null, sender) && !ErrorHandlerBase.CheckMembership(null, exception))
			{
				int res = ServiceManager.Messages.ShowCustomMessage(null, string.Format(ShellSR.ThirdPartyExceptionHandled, ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.FullProductName), exception.Message, exception.Source), null, null,
					new string[] { GlossaryRes.OkButton, ShellRes.ErrorReportForm_btSend_Text }, 0, 0,
					MessageBoxIcon.Error, ShellSR.KeepThirdPartyExceptionsHandled, ref HandleThirdPartyExceptions);
				IOptionGroup grpShell = ServiceManager.Options.StartEditGroup("Shell");
				try
				{
					grpShell.SetValue("HandleThirdPartyExceptions", HandleThirdPartyExceptions);
				}
				finally
				{
					// FinishEditGroup runs in finally, so the edit is closed even if SetValue
					// throws.
					ServiceManager.Options.FinishEditGroup("Shell", true);
				}

				// A result of 1 sends an error report; the send label is the second button.
				if (res == 1)
					new UnexpectedError(exception, sender, terminating, true, 1).SendErrorReport();
				return true;
			}
			return false;
		}
	}

	#endregion
}
