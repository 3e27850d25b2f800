/*
 * Registers an editor factory, identified by its COM GUID, that claims files with the .dcomp
 * extension.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Shell.Vs;

namespace VsEditors
{
    [Guid("0E6EEAD3-DCCE-40F9-A9A3-9C0EB47A0944")]
    internal class DataCompareEditorFactory : VsBaseEditorFactory
    {
        public override string[] GetExtensions() => new string[1]
        {
      ".dcomp"
        };
    }
}
