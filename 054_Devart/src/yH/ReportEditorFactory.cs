using System;
using Devart.Shell.Vs;
using System.Runtime.InteropServices;

namespace yH {
    /// <summary>
    /// Registers the editor for .rdb documents.
    /// </summary>
    [Guid("0E658D65-04B9-4a8b-9A42-8F346C6A1116")]
    internal class ReportEditorFactory : VsBaseEditorFactory {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetExtensions() {
            return new string[] { ".rdb" };
        }
    }
}
