using System.Globalization;
using System.IO;
using Devart.Shell.Common.Utils;

namespace Devart.Shell {
    [DocumentFileVerifier(Extension = "xml", Priority = 0)]
    internal sealed class XmlDocumentVerifier : IDocumentFileVerifier {
        public bool Verify(string filePath) {
            // Only files over 50 MB (GetFileLength counts whole megabytes) ask for confirmation;
            // a missing file passes without a prompt.
            if (File.Exists(filePath) && (FileUtils.GetFileLength(filePath) > 50)) {
                // Button 0 is Open and 1 is Cancel; any answer other than Open, including closing
                // the dialog, refuses the open.
                if (ServiceManager.Messages.ShowMessage(ServiceManager.Windows.DialogOwner, string.Format(CultureInfo.CurrentCulture, ShellSR.OpenBigXmlFileWarning, filePath), null,
                    new string[] {Devart.Shell.Studio.Glossary.GlossaryRes.OpenButton, Devart.Shell.Studio.Glossary.GlossaryRes.CancelButton}, 0, 1, MessageIcon.Warning) != 0) {
                    return false;
                }
            }
            return true;
        }
    }
}
