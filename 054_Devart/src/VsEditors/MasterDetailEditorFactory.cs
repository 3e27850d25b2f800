/*
 * Registers an editor factory, identified by its COM GUID, that claims files with the .mdet
 * extension.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Shell.Vs;

namespace VsEditors
{
    [Guid("CC2FED63-B947-4BB1-BD27-40B257A2728D")]
    internal class MasterDetailEditorFactory : VsBaseEditorFactory
    {
        public override string[] GetExtensions() => new string[1]
        {
      ".mdet"
        };
    }
}
