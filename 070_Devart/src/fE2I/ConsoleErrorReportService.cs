/*
 * Console error reporter: it always prints the exception message and, unless silent, copies a
 * report to a text file in the shell temp folder and prints a tip naming the product site and that
 * file. Any failure in that step prints a fallback message instead.
 */
using System;
using System.Text;
using System.IO;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.ErrorReport;
using Devart.Shell.Options;
using Devart.Shell.Tools;

namespace fE2I
{
  internal sealed class ConsoleErrorReportService : ErrorReportService
  {
    private readonly string siteAddress;
    
    public ConsoleErrorReportService(ShellBase shell)
    {
      siteAddress = shell.ProductInfo.GetString(ProductInfoString.Site);
    }
    
    protected override void ShowErrorReport(object errorSource, Exception ex, bool ShowErrors, bool isSending, bool silent, int sendResult, string sendError)
    {
      Console.WriteLine(string.Format(ErrorsRes.ErrorGeneral, ex.Message));
      if (silent)
        return;

      try
      {
        string tempFolder = ServiceManager.Shell.GetDirectory(ShellDirectoryType.Temp);
        string path = null;

        // Tries up to ten names, "Error Report <DateTime.Now>", then the same with " (1)", " (2)"
        // and so on, replacing each character from GetInvalidFileChars with '_', and stops at the
        // first name that does not exist.
        for (int i = 0; i < 10; i++)
        {
          string fileName = string.Format("{0} {1}{2}",
              "Error Report", DateTime.Now.ToString(), i == 0 ? "" : " (" + i.ToString() + ")");

          foreach (char ch in FileUtils.GetInvalidFileChars())
            fileName = fileName.Replace(ch, '_');

          path = Path.Combine(tempFolder, fileName + ".txt");
          if (!File.Exists(path))
            break;
        }

        string sReport = new pQYz(this, ex, errorSource, ShowErrors, isSending, sendResult, sendError).qQx9();

        // The string from qQx9 is used as the source path copied to the chosen name.
        File.Copy(sReport, path);

        string site = siteAddress;
        Console.WriteLine(string.Format(ShellSR.ErrorReportFileSendTip, site, path));
      }
      catch
      {
        Console.WriteLine(ShellSR.FailedGenerateErrorReport);
      }
    }
  }
}
