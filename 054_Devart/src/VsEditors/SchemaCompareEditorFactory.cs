/*
 * Registers an editor factory, identified by its COM GUID, that claims files with the .scomp
 * extension.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Shell.Vs;

namespace VsEditors
{
    [Guid("0E9A8A36-F705-4DD9-9054-CE272A70CB2B")]
    internal class SchemaCompareEditorFactory : VsBaseEditorFactory
    {
        public override string[] GetExtensions() => new string[1]
        {
      ".scomp"
        };
    }
}
