using System;
using System.Runtime.InteropServices;
using Devart.Shell.Vs;

namespace VsEditors
{
    /// <summary>
    /// Encoding-aware editor factory for .sql files.
    /// </summary>
    [Guid("0D492B0B-6167-4770-9E86-56D1B91F3143")]
    internal class SqlEditorFactoryWithEncoding : VsBaseEditorFactoryWithEncoding
    {
        public override string[] GetExtensions() => new string[1]
        {
      ".sql"
        };
    }
}
