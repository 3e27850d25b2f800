/*
 * Defines string constants, each equal to its own identifier, so code can refer to these context
 * names without repeating literal spellings.
 */
using System;
using Devart.Shell;

namespace Devart.Shell
{
    internal static partial class ShortcutContexts
    {
        /// <summary>
        /// As const fields, these values are compiled into every place that uses them.
        /// </summary>
        public const string DatabaseExplorer = "DatabaseExplorer";
        public const string SecurityManager = "SecurityManager";
        public const string SessionManager = "SessionManager";
        public const string QueryBuilder = "QueryBuilder";
        public const string Comparison = "Comparison";
        public const string Profiler = "Profiler";
        public const string ObjectViewer = "ObjectViewer";
        public const string TableEditor = "TableEditor";
        public const string IndexEditor = "IndexEditor";
        public const string VersionControl = "VersionControl";
    }
}
