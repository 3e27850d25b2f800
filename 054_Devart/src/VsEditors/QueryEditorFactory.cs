/*
 * Registers an editor factory, identified by its COM GUID, that claims files with the .qry
 * extension.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Shell.Vs;

namespace VsEditors
{
    [Guid("0EE8C8B6-2F29-468e-8B62-CEF1AD1F428F")]
    internal class QueryEditorFactory : VsBaseEditorFactory
    {
        public override string[] GetExtensions() => new string[1]
        {
      ".qry"
        };
    }
}
