using System;
using System.Runtime.InteropServices;
using Devart.Shell.Vs;

namespace yH {
    /// <summary>
    /// Registers the editor for .scomp documents.
    /// </summary>
    [Guid("0E9A8A36-F705-4DD9-9054-CE272A70CB2B")]
    internal class SchemaCompareEditorFactory : VsBaseEditorFactory {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetExtensions() {
            return new string[] { ".scomp" };
        }
    }
}
