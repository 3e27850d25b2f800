/*
 * Reports failures in two ways: one overload shows the error or passes it to the shared handler
 * and then aborts, and the other prints it and, outside console mode, copies an error report
 * beside the application.
 */
using System;
using System.IO;
using System.Windows.Forms;

using Devart.Shell;

public partial class ShellApplication : IUserSettings, IDisposable
{
    private void ShowError(Exception exc)
    {
        // A bare message box appears only for a MessageException when no handler delegate is set;
        // anything else goes to ServiceManager.HandleException.
        if (ServiceManager.HandleExceptionDelegate == null && exc is MessageException)
            MessageBox.Show(exc.Message, ApplicationName,
                MessageBoxButtons.OK, MessageBoxIcon.Error);
        else
            ServiceManager.HandleException(this, exc);
        throw new OperationAbortedException();
    }

    private void ShowError(object window, Exception ex, bool canContinue, bool showDetails, bool isConsole)
    {
        Console.WriteLine(String.Format(ErrorsRes.ErrorGeneral, ex.Message));
        if (!isConsole)
        {
            try
            {
                string dir = Path.GetDirectoryName(this.commandLine.ApplicationPath);
                string fileToCreate = null;
                // Tries up to ten timestamped names, adding " (i)" from the second try on, and
                // turns spaces, dots, colons and slashes into underscores; if all ten exist, the
                // last candidate stays, File.Copy throws, and the catch prints the failure text.
                for (int i = 0; i < 10; i++)
                {
                    string filename;
                    filename = String.Format("{0} {1}{2}", "Error Report", DateTime.Now.ToString(),
                        (i != 0 ? " (" + i + ")" : ""));
                    filename = filename.Replace(' ', '_');
                    filename = filename.Replace('.', '_');
                    filename = filename.Replace(':', '_');
                    filename = filename.Replace('/', '_');
                    fileToCreate = Path.Combine(dir, filename + ".txt");
                    if (!File.Exists(fileToCreate))
                        break;
                }
                ErrorReport context = new ErrorReport(ex, window, canContinue, showDetails);
                File.Copy(context.FileName, fileToCreate);

                string url = AppInfo.GetString(ProductInfoString.ContactDeveloperURL);
                Console.WriteLine(string.Format(ShellSR.ErrorReportFileSendTip, url, fileToCreate));
            }
            catch
            {
                Console.WriteLine(ShellSR.FailedGenerateErrorReport);
            }
        }
    }
}
