/*
 * Adds version control details to the shell's error reports and flags VersionControlException
 * errors as message exceptions that should be shown. The report section lists each registered
 * repository under a titled banner. All other hooks return null or false.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Devart.SytaTor.VersionControl;
using Devart.Shell;

namespace Devart.SytaTor.VersionControl.Diagnostics
{
	internal class VersionControlErrorHandler : IErrorHandler
	{
		public void AddErrorReportText(ErrorReportInfoType type, StringBuilder sb, object sender, IProductInfo prodInfo,
			ErrorReportData reportData)
		{
			// Only the DatabaseModules section gets repository text; other report types leave sb
			// unchanged.
			if (type == ErrorReportInfoType.DatabaseModules)
			{
				AppendRepositoriesInfo(sb);
			}
		}

		public string GetCustomMessage(Exception exception)
		{
			return null;
		}

		public IProductInfo vynF(object sender, Exception exception)
		{
			return null;
		}

		public bool IsFatalException(object sender, Exception exception)
		{
			return false;
		}

		public bool IsMessageException(object sender, Exception exception)
		{
			return (exception is VersionControlException);
		}

		public bool ShouldShowMessageException(object sender, Exception exception)
		{
			return (exception is VersionControlException);
		}

		public bool HandleException(object sender, Exception exception)
		{
			return false;
		}

		public bool Oyn6(Control ctrl)
		{
			return false;
		}

		private static void AppendRepositoriesInfo(StringBuilder sb)
		{
			IVersionControlService service = IocContainerExtentions.Resolve<IVersionControlService>(ServiceManager.Container,
				Array.Empty<object>());
			// With no repositories, nothing is written, not even the banner.
			if (service.Repositories.Count() == 0)
			{
				return;
			}

			// text is a newline followed by 25 '=' characters; text2 adds a newline and a space,
			// so the title sits one space in between two rule lines.
			string text = Environment.NewLine + "".PadRight(25, '=');
			string text2 = text + Environment.NewLine + " ";
			sb.AppendFormat("{0}Version Control Repositories{1}", text2, text).AppendLine();
			foreach (IRepositoryInfo item in service.Repositories)
			{
				// The cast throws InvalidCastException for any repository that does not implement
				// IAboutInfo.
				sb.AppendLine(((IAboutInfo)item).GetAboutInfo());
			}
		}
	}
}
