/*
 * Supplies the extension list for an editor factory built on VsBaseEditorFactory: only ".mdet".
 * The Guid attribute gives the class a fixed identity.
 */
using System.Runtime.InteropServices;
using Devart.Shell.Vs;

namespace yH {
    [Guid("CC2FED63-B947-4BB1-BD27-40B257A2728D")]
    internal class MasterDetailEditorFactory : VsBaseEditorFactory {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetExtensions() {
            return new string[] { ".mdet" };
        }
    }
}
