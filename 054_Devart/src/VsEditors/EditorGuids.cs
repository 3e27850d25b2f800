/*
 * Holds fixed GUIDs for the editors. SqlEditorController returns EditorTypeGuid as the editor type
 * and CommandSetGuid as the command group for its shortcuts.
 */
using System;

namespace VsEditors
{
    internal class EditorGuids
    {
        public static readonly Guid ReservedGuid = new Guid("39E9E59C-8300-4c33-8891-EC7769533530");
        public static readonly Guid CommandSetGuid = new Guid("C64BC9B6-C3EC-4dfa-81CA-50F88271BB0F");
        public static readonly Guid EditorTypeGuid = new Guid("0BB3D7C1-82F9-49b0-8EAA-04DF75EA98C6");
    }
}
