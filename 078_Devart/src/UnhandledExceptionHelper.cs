/*
 * Screens unhandled exceptions before the base helper deals with them. A non-Exception object
 * returns false, and an exception that matches the hash last stored in a named shared-memory slot
 * returns true. When the user has the option turned on, exceptions from outside the product's own
 * code are shown in a dialog, and the user can send a report from it.
 */
using System.Runtime.InteropServices;
using Devart.Common;
using System.Windows.Forms;
using System.IO.MemoryMappedFiles;
using Devart.Shell.ErrorReport;
using System;
using Devart.Shell;

internal sealed class UnhandledExceptionHelper : UnhandledExceptionBaseHelper
{
	private MemoryMappedFile mappedFile;

	protected override bool PreProcessException(object sender, System.UnhandledExceptionEventArgs e)
	{
		System.Exception exceptionObject = e.ExceptionObject as System.Exception;

		if (exceptionObject == null)
			return false;

		if (IsOccuredBeforeCrash(exceptionObject))
			return true;

		if (HandleThirdPartyException(sender, exceptionObject, e.IsTerminating))
		{
			// A terminating exception ends the process right away with exit code 0 after the
			// dialog, while a non-terminating one is reported as handled.
			fatalErrorReported = true;
			if (e.IsTerminating)
				UnsafeNativeMethods.TerminateProcess(UnsafeNativeMethods.GetCurrentProcess(), 0);
			else
				return true;
		}

		return false;
	}

	/// <summary>
	/// Compares the exception's hash code with the int kept in the "devart.error" mapping and then
	/// stores the new hash in finally, even when the read throws. The same exception arriving twice
	/// in a row, from this process or any other that opens the same name, returns true the second
	/// time.
	/// </summary>
	private bool IsOccuredBeforeCrash(System.Exception e)
	{
		// The mapping holds a single int and is created on first use, then kept in the field for
		// later calls.
		if (mappedFile == null)
			mappedFile = MemoryMappedFile.CreateOrOpen("devart.error", Marshal.SizeOf(typeof(int)));

		MemoryMappedViewAccessor accessor = mappedFile.CreateViewAccessor();
		int m;
		int exceptionHashCode = e.GetHashCode();

		try
		{
			accessor.Read(0, out m);
			return exceptionHashCode == m;
		}
		catch
		{
			return false;
		}
		finally
		{
			accessor.Write(0, exceptionHashCode);
			accessor.Dispose();
		}
	}

	/// <summary>
	/// Runs only when the "HandleThirdPartyExceptions" option is on and CheckMembership fails for
	/// both sender and exception. The checkbox state from the dialog is written back to the option.
	/// Button index 1, the send button, builds and sends an error report. The method returns true
	/// whenever the dialog was shown.
	/// </summary>
	private static bool HandleThirdPartyException(object sender, System.Exception exception, bool isTerminating)
	{
		bool doNotAskAgain = (bool)ServiceManager.Options.GetValue("Shell", "HandleThirdPartyExceptions");
		if (doNotAskAgain && !ErrorHandlerBase.CheckMembership(null, sender) && !ErrorHandlerBase.CheckMembership(null, exception))
		{
			int pressedButton = ServiceManager.Messages.ShowCustomMessage(null,
				string.Format(ShellSR.ThirdPartyExceptionHandled, ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.VersionProductName), exception.Message, exception.Source),
				null, null,
				new string[] { GlossaryRes.OkButton, ShellRes.ErrorReportForm_btSend_Text }, 0, 0, MessageBoxIcon.Error,
				ShellSR.KeepThirdPartyExceptionsHandled, ref doNotAskAgain);

			IOptionGroup optionGroup = ServiceManager.Options.StartEditGroup("Shell");
			try
			{
				optionGroup.SetValue("HandleThirdPartyExceptions", doNotAskAgain);
			}
			finally
			{
				// Runs in finally so the edit group is always closed, even when SetValue throws.
				ServiceManager.Options.FinishEditGroup("Shell", true);
			}

			if (pressedButton == 1)
			{
				new UnexpectedError(exception, sender, isTerminating, true, 1).SendErrorReport();
			}

			return true;
		}

		return false;
	}
}
