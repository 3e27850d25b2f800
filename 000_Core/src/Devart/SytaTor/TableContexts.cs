using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// The ids of the UI contexts that 054's CommandBarSetup registers: the SQL document's context (k) and the
  /// query profiler's (l); and the table editor's (TableContextGuid, 054's TableEditorCommands). The studio's
  /// own ids; the shell's context service keeps them beside the names.
  /// </summary>
  internal static class TableContexts
  {
    internal static readonly Guid k = new Guid("5C1B0E7A-3F52-4D8E-9A61-2B7C4E0D9F13");

    internal static readonly Guid l = new Guid("A84F2C6D-71E9-4B03-8D5A-C6E1F2B09A47");

    internal static readonly Guid TableContextGuid = new Guid("2F0B7B69-8021-42B3-B5CC-301E8B363252");
  }
}
