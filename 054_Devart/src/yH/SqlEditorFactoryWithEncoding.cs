/*
 * Claims ".sql", like SqlEditorFactory, but derives from VsBaseEditorFactoryWithEncoding and has
 * its own GUID.
 */
using System.Runtime.InteropServices;
using Devart.Shell.Vs;

namespace yH {
    [Guid("0D492B0B-6167-4770-9E86-56D1B91F3143")]
    internal class SqlEditorFactoryWithEncoding : VsBaseEditorFactoryWithEncoding {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetExtensions() {
            return new string[] { ".sql" };
        }
    }
}
