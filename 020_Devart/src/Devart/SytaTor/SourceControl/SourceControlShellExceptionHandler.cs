/*
 * Hooks source control into the shell's error handling. For the application information section of
 * an error report it appends a block listing each source control link with its repository, and it
 * treats ObjectAlreadyExistsException as a message to show the user. The remaining handler members
 * return null or false.
 */
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Devart.Shell;
using Devart.SytaTor.Repository;
using Devart.SytaTor.Studio;
using Devart.Shell.Common;
using IErrorHandler = Devart.Shell.IErrorHandler;

namespace Devart.SytaTor.SourceControl
{
	internal class SourceControlShellExceptionHandler : IErrorHandler
	{
		#region IErrorHandler Members

		public void AddErrorReportText(ErrorReportInfoType contentType, StringBuilder text, 
			object sender, System.Exception ex, IProductInfo productInfo, int exceptionPlace)
	{
		if (contentType == ErrorReportInfoType.ApplicationInformation)
		{
			AddSourceControlsInformationToReport(text);

		}
	}

		public string GetCustomMessage(System.Exception e)
		{
			return null;
		}

		public IProductInfo GetProductInfo(object sender, System.Exception ex)
		{
			return null;
		}

		public bool IsFatalException(object sender, System.Exception ex)
		{
			return false;
		}

		/// <summary>
		/// ObjectAlreadyExistsException is both classed as a message exception and marked to be
		/// shown.
		/// </summary>
		public bool IsMessageException(object sender, System.Exception ex)
		{
			return ex is ObjectAlreadyExistsException;
		}

		public bool ShouldShowMessageException(object sender, System.Exception ex)
		{
			return ex is ObjectAlreadyExistsException;
		}

		public bool ShouldSuppressException(object sender, System.Exception ex)
		{
			return false;
		}

		public bool ShouldTrackMessages(System.Windows.Forms.Control control)
		{
			return false;
		}

		private static void AddSourceControlsInformationToReport(StringBuilder text)
		{
			var sourceControlService = ServiceManager.Container.Resolve<ISourceControlService>();

			// With no links, nothing is appended, not even the header.
			if (sourceControlService.Links.Count() == 0)
				return;
			
			// The delimiter is a newline followed by 25 '=' characters, so the header reads:
			// separator, newline, a space, "Source control links", separator, newline.
			string delimiter = System.Environment.NewLine + "".PadRight(25, '=');
			string beginBlock = delimiter + System.Environment.NewLine + " ";
			
			text.AppendFormat(CultureInfo.InvariantCulture, "{0}Source control links{1}", beginBlock, delimiter).AppendLine();

			foreach (var link in sourceControlService.Links)
			{
				// Writes one line per link: its about text, then ", Repository info:" with the
				// repository's about text in quotes. Both casts throw if the object doesn't
				// implement IAboutInfo.
				text.AppendFormat(CultureInfo.InvariantCulture, "{0}",
					new object[] { ((IAboutInfo)link).GetAboutInfo() }).AppendFormat(CultureInfo.InvariantCulture, ", Repository info:'{0}'",
						new object[] { ((IAboutInfo)link.RepositoryInfo).GetAboutInfo()}).AppendLine();
			}
		}
		#endregion
	}
}
