/*
 * Plugs version control into the shell's error reporting. When the report section being built is
 * exception data, it resolves the version control service and appends a heading followed by the
 * about text of each registered repository. It also marks VersionControlException errors as
 * messages to show to the user. The other hooks return neutral answers, so other exceptions keep
 * the shell's default handling.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using Devart.SytaTor.VersionControl;
using Devart.Shell;
using Devart.Shell.Resources;

namespace Devart.SytaTor
{
    internal class VersionControlShellExceptionHandler : IErrorHandler
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddErrorReportText(ErrorReportInfoType contentType, StringBuilder text, object sender, Exception ex, IProductInfo productInfo, int exceptionPlace)
        {
            // Other report sections get nothing from this handler.
            if (contentType == ErrorReportInfoType.ExceptionData)
                AppendRepositoriesInfo(text);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AppendRepositoriesInfo(StringBuilder sb)
        {
            var vc = ServiceManager.Container.Resolve<IVersionControlService>();
            // With no repositories the report gets no heading either.
            if (vc.Repositories.Count() == 0) return;
            // The separator is a newline plus 25 equals signs. The heading sits between two such
            // separators, with a leading space.
            string line = Environment.NewLine + "".PadRight(25, '=');
            string prefix = line + Environment.NewLine + " ";
            sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0}Version Control Repositories{1}", prefix, line).AppendLine();
            foreach (var x in vc.Repositories)
                sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0}", ((IAboutInfo)x).GetAboutInfo()).AppendLine();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetCustomMessage(Exception e)
        {
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IProductInfo GetProductInfo(object sender, Exception ex)
        {
            return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsFatalException(object sender, Exception ex)
        {
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsMessageException(object sender, Exception ex)
        {
            // Version control failures are treated as messages shown to the user, not as crashes.
            return ex is VersionControlException;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShouldShowMessageException(object sender, Exception ex)
        {
            return ex is VersionControlException;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShouldSuppressException(object sender, Exception ex)
        {
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShouldTrackMessages(Control control)
        {
            return false;
        }
    }
}
