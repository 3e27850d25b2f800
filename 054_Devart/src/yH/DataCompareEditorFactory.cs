/*
 * Supplies the extension list for an editor factory built on VsBaseEditorFactory: only ".dcomp".
 * The Guid attribute gives the class a fixed identity.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Shell.Vs;

namespace yH {
    [Guid("0E6EEAD3-DCCE-40F9-A9A3-9C0EB47A0944")]
    internal class DataCompareEditorFactory : VsBaseEditorFactory {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetExtensions() {
            return new string[] { ".dcomp" };
        }
    }
}
