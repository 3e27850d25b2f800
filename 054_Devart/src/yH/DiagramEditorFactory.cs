/*
 * Supplies the extension list for an editor factory built on VsBaseEditorFactory: only ".dbd". The
 * Guid attribute gives the class a fixed identity.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Shell.Vs;

namespace yH {
    [Guid("7925B3BF-7917-47a7-ABC1-1516B2A8A81C")]
    internal class DiagramEditorFactory : VsBaseEditorFactory {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetExtensions() {
            return new string[] { ".dbd" };
        }
    }
}
