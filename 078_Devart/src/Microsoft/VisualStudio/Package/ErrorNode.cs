/*
 * Plain record for one reported error: the uri and text span where it occurred, its message and
 * its severity, all passed to the constructor.
 */
using Microsoft.VisualStudio.TextManager.Interop;
namespace Microsoft.VisualStudio.Package {
    internal class ErrorNode{
        public string uri;
        public string message;
        public TextSpan context;
        public Severity severity;
        public ErrorNode(string uri, string message, TextSpan context, Severity severity) {
            this.uri = uri;
            this.message = message;
            this.context = context;
            this.severity = severity;
        }
    }
}
