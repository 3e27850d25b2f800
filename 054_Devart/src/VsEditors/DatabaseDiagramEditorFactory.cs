/*
 * Registers an editor factory, identified by its COM GUID, that claims files with the .dbd
 * extension.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Shell.Vs;

namespace VsEditors
{
    [Guid("7925B3BF-7917-47a7-ABC1-1516B2A8A81C")]
    internal class DatabaseDiagramEditorFactory : VsBaseEditorFactory
    {
        public override string[] GetExtensions() => new string[1]
        {
      ".dbd"
        };
    }
}
