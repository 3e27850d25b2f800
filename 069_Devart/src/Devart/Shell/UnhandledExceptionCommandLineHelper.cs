using System;
using System.IO;

using Devart.Shell.Common.Utils;
using Devart.Shell.ErrorReport;

namespace Devart.Shell
{
    /// <summary>
    /// Class that helps display exception and report generation in work with command line mode.
    /// </summary>
    internal sealed class UnhandledExceptionCommandLineHelper : UnhandledExceptionBaseHelper
    {
        ShellBase shell;

        /// <summary>
        /// Initializes new instance of <see cref="UnhandledExceptionCommandLineHelper"/> class.
        /// </summary>
        /// <param name="shell">Instance of the shell that uses this helper.</param>
        public UnhandledExceptionCommandLineHelper(ShellBase shell)
        {
            this.shell = shell;
            Init();
        }

        /// <summary>
        /// Shows error report.
        /// </summary>
        /// <param name="sender">An event sender.</param>
        /// <param name="ex">Exception, that appeared.</param>
        /// <param name="terminating">Gets a value indicating whether the runtime is terminating.</param>
        /// <param name="showMessage">If true - messagebox is displayed, else the error report is being generated.</param>
        /// <param name="exceptionPlace">Exception place.</param>
        protected override void ShowErrorReport(object sender, Exception ex, bool terminating, bool fatal, bool showMessage, int exceptionPlace, string additionalStack)
        {
            ShowErrorReportInConsoleMode(sender, ex, terminating, fatal, showMessage, exceptionPlace, shell.ProductInfo, additionalStack);
        }

        /// <summary>
        /// Prints the error message. When showMessage is false, it also copies the generated report
        /// into the config folder.
        /// </summary>
        public static void ShowErrorReportInConsoleMode(object sender, Exception ex, bool terminating, bool fatal, bool showMessage, int exceptionPlace, IProductInfo productInfo, string additionalStack)
        {
            Console.WriteLine(string.Format(ErrorsRes.ErrorGeneral, ex.Message));
            
            if (!showMessage)
            {
                try
                {
                    // generate error report to config folder.
                    string congigFolder = ServiceManager.Shell.ConfigFolder;
                    
                    string reportPath = null;
                    // Tries up to 10 names, adding " (1)" to " (9)" on collisions. If all ten
                    // exist, the last path is used and File.Copy throws, which reports a failure
                    // below.
                    for (int i = 0; i < 10; i++)
                    {
                        // DateTime.Now.ToString() can contain characters such as ':' or '/' that
                        // are invalid in file names; these are replaced with '_'.
                        string reportFileName = string.Format("{0} {1}" + (i == 0 ? "" : " (" + i + ")"), "Error Report", DateTime.Now.ToString());
                        foreach (char invalidChar in FileUtils.GetInvalidFileChars())
                        {
                            reportFileName = reportFileName.Replace(invalidChar, '_');
                        }
                        
                        reportPath = Path.Combine(congigFolder, reportFileName + ".txt");
                        if (!File.Exists(reportPath))
                            break;
                    }

                    UnexpectedError unexpectedError = new UnexpectedError(ex, sender, terminating, fatal, exceptionPlace, additionalStack);
                    File.Copy(unexpectedError.ReportFilePath, reportPath);
                    string ssProductName = productInfo.GetString(ProductInfoString.ProductName);
                    Console.WriteLine(string.Format(ShellSR.ErrorReportFileSendTip, ssProductName, reportPath));
                }
                catch
                {
                    Console.WriteLine(ShellSR.FailedGenerateErrorReport);
                }
            }
        }
    }
}
