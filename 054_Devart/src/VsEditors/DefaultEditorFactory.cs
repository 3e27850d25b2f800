/*
 * Declares an editor factory under its own COM GUID whose extension list holds a single
 * empty-string entry.
 */
using System.Runtime.InteropServices;
using Devart.Shell.Vs;

namespace VsEditors
{
    [Guid("0CE289DA-75B1-429c-8FB7-EC46015C2CFE")]
    internal class DefaultEditorFactory : VsBaseEditorFactory
    {
        public override string[] GetExtensions() => new string[1]
        {
      string.Empty
        };
    }
}
