/*
 * Holds one fixed GUID that identifies the command-line settings editor.
 */
namespace EditorIdentifiers {
    using System;

    internal static class CommandLineEditorIds {
        public static readonly Guid EditorId = new Guid("0A7C82A1-6407-4DDB-8F5C-CF70985BCB1E");
    }
}
