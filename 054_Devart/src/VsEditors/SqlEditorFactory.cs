/*
 * Registers an editor factory, identified by its COM GUID, that claims files with the .sql
 * extension.
 */
using System.Runtime.InteropServices;
using Devart.Shell.Vs;

namespace VsEditors
{
    [Guid("0DE17B81-2A39-45a5-8D91-101C7D2C3419")]
    internal class SqlEditorFactory : VsBaseEditorFactory
    {
        public override string[] GetExtensions() => new string[1]
        {
      ".sql"
        };
    }
}
