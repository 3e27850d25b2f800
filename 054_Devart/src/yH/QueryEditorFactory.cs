using System.Runtime.InteropServices;
using Devart.Shell.Vs;

namespace yH {
    /// <summary>
    /// Registers the editor for .qry query documents.
    /// </summary>
    [Guid("0EE8C8B6-2F29-468e-8B62-CEF1AD1F428F")]
    internal class QueryEditorFactory : VsBaseEditorFactory {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetExtensions() {
            return new string[] { ".qry" };
        }
    }
}
