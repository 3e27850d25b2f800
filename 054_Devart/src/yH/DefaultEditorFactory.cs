/*
 * Supplies the extension list for an editor factory built on VsBaseEditorFactory. The list holds
 * one element, string.Empty, rather than a dotted extension.
 */
using System;
using Devart.Shell.Vs;
using System.Runtime.InteropServices;

namespace yH {
    [Guid("0CE289DA-75B1-429c-8FB7-EC46015C2CFE")]
    internal class DefaultEditorFactory : VsBaseEditorFactory {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetExtensions() {
            return new string[] { string.Empty };
        }
    }
}
