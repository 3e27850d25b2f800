/*
 * Registers an editor factory, identified by its COM GUID, that claims files with the .rdb
 * extension.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Shell.Vs;

namespace VsEditors
{
    [Guid("0E658D65-04B9-4a8b-9A42-8F346C6A1116")]
    internal class ReportEditorFactory : VsBaseEditorFactory
    {
        public override string[] GetExtensions() => new string[1]
        {
      ".rdb"
        };
    }
}
