/*
 * Supplies the extension list for an editor factory built on VsBaseEditorFactory: only ".sql". The
 * Guid attribute gives the class a fixed identity.
 */
using System;
using Devart.Shell.Vs;
using System.Runtime.InteropServices;

namespace yH {
    [Guid("0DE17B81-2A39-45a5-8D91-101C7D2C3419")]
    internal class SqlEditorFactory : VsBaseEditorFactory {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetExtensions() {
            return new string[] { ".sql" };
        }
    }
}
