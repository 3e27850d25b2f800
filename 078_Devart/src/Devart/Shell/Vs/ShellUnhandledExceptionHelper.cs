/*
 * Filters unhandled exceptions before the base helper deals with them. An exception object that is
 * not an Exception returns false; a repeat of the last recorded exception, checked through a named
 * memory-mapped slot, returns true. If the third-party option is on and neither sender nor
 * exception passes CheckMembership, the user is told, may send a report and may switch the option,
 * and a terminating exception then ends the process.
 */
using System;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.ErrorReport;
using System.IO.MemoryMappedFiles;
using Devart.Common;
using System.Runtime.InteropServices;

namespace Devart.Shell.Vs
{
  internal sealed class ShellUnhandledExceptionHelper : UnhandledExceptionBaseHelper
  {
    protected override bool PreProcessException(object sender, UnhandledExceptionEventArgs e)
    {
      Exception ex = e.ExceptionObject as Exception;
      if (ex == null)
        return false;

      if (CheckReported(ex))
        return true;

      // Non-terminating third-party exceptions return true here; terminating ones kill the process
      // instead.
      if (CheckThirdPartyException(sender, ex, e.IsTerminating))
      {
        fatalErrorReported = true;
        if (e.IsTerminating)
        {
          // Force terminate the process to get Windows Error Report prompt.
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
    /// Named mapping holding one int, so every process that opens this name shares the same slot.
    /// </summary>
    private const string mmfName = "devart.error";
    private MemoryMappedFile mmf = null;

    /// <summary>
    /// Compares the exception's hash with the stored int and always writes the new hash in finally;
    /// for one exception object reported twice in a row, the first call stores h and the second
    /// reads h and returns true, while a failed read counts as new.
    /// </summary>
    private bool CheckReported(Exception ex)
    {
      bool ret;
      if (mmf == null)
        mmf = MemoryMappedFile.CreateOrOpen(mmfName, Marshal.SizeOf(typeof(int)));
      MemoryMappedViewAccessor accessor = mmf.CreateViewAccessor();
      int i;
      int hash = ex.GetHashCode();
      try
      {
        accessor.Read(0, out i);
        ret = hash == i;
      }
      catch
      {
        ret = false;
      }
      finally
      {
        accessor.Write(0, hash);
        accessor.Dispose();
      }
      return ret;
    }

    private static bool CheckThirdPartyException(object sender, Exception ex, bool isTerminating)
    {
      bool allow = (bool)ServiceManager.Options.GetValue("Shell", "HandleThirdPartyExceptions");
      // Nothing happens unless the option is enabled and CheckMembership rejects both sender and
      // exception.
      if (allow && !ErrorHandlerBase.CheckMembership(null, sender) && !ErrorHandlerBase.CheckMembership(null, ex))
      {
        int dlgres = ServiceManager.Messages.ShowCustomMessage(null,
          string.Format(ShellSR.ThirdPartyExceptionHandled, ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.ProductName), ex.Message, ex.Source),
          null,
          null,
          new string[] { GlossaryRes.OkButton, ShellRes.ErrorReportForm_btSend_Text },
          0,
          0,
          MessageBoxIcon.Error,
          ShellSR.KeepThirdPartyExceptionsHandled,
          ref allow);

        // The checkbox result in allow is saved back even if unchanged; FinishEditGroup runs in
        // finally so the group edit is always closed.
        IOptionGroup og = ServiceManager.Options.StartEditGroup("Shell");
        try
        {
          og.SetValue("HandleThirdPartyExceptions", allow);
        }
        finally
        {
          ServiceManager.Options.FinishEditGroup("Shell", true);
        }

        // Index 1 is the second button, the send-report one; a report goes out only then.
        if (dlgres == 1)
          new UnexpectedError(ex, sender, isTerminating, true, 1).SendErrorReport();

        return true;
      }

      return false;
    }
  }
}
