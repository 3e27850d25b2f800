/*
 * Reports an exception on the console. It always prints the message, and when showMessage is false
 * it also copies a generated error report into the user files directory under a free, timestamped
 * name, then prints that path or a failure notice.
 */
using System;
using System.IO;
using Devart.Shell.Common.Utils;
using Devart.Shell.ErrorReport;

namespace Devart.Shell {
	internal sealed class CommandLineErrorReportService : ErrorReportService {

		private string productName;

		public CommandLineErrorReportService(ShellBase shell) {
			productName = shell.ProductInfo.GetString(ProductInfoString.ShortProductName);
		}

		protected override void ShowErrorReport(object sender, Exception ex, bool terminating, bool fatal, bool showMessage, int exceptionPlace, string additionalStack) {
			Console.WriteLine(string.Format(ErrorsRes.ErrorGeneral, ex.Message));
			if (!showMessage) {
				try {
					string destinationPath = ServiceManager.Shell.GetDirectory(ShellDirectoryType.UserFilesDir);
					string destinationFileName = null;

					// make several attempts with different names. Do not attempt to overwrite existing files.
					for (int attempt = 0; attempt < 10; attempt++) {
						// Attempt 0 gives "Error Report <time>" and attempt 2 gives "Error Report
						// <time> (2)". Characters that are invalid in file names, which a
						// culture's time string can contain, become underscores.
						string name = string.Format("{0} {1}{2}", "Error Report", DateTime.Now.ToString(), attempt == 0 ? "" : " (" + attempt.ToString() + ")");
						foreach (char invalidNameChar in FileUtils.GetInvalidFileChars()) {
							name = name.Replace(invalidNameChar, '_');
						}
						destinationFileName = Path.Combine(destinationPath, name + ".txt");
						if (!File.Exists(destinationFileName))
							break;
					}

					// The report file is generated here. If all ten names already exist,
					// destinationFileName holds the last candidate, File.Copy throws, and the
					// catch prints the failure notice.
					UnexpectedError unexpectedError = new UnexpectedError(this, ex, sender, terminating, fatal, exceptionPlace, additionalStack);
					// now copy error report file to user directory
					File.Copy(unexpectedError.ReportFilePath, destinationFileName);
					string shortAppName = productName;
					Console.WriteLine(string.Format(ShellSR.ErrorReportFileSendTip, shortAppName, destinationFileName));
				}
				catch {
					Console.WriteLine(ShellSR.FailedGenerateErrorReport);
				}
			}
		}
	}
}
