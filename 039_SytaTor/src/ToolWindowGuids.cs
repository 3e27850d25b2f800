/*
 * Declares fixed GUIDs that identify tool windows and views, one read-only static field per view,
 * grouped by blank lines. Guid cannot be a C# constant, so each value is parsed from a braced
 * string when the class is first used. A malformed string would make the type initializer throw,
 * and the class would then be unusable.
 */
using System;

/// <summary>
/// The fields are static readonly, so each value is fixed once the class is initialized and is
/// shared by every reader.
/// </summary>
internal static class ToolWindowGuids
{
    public static readonly Guid ConnectionViewGuid = new Guid("{FCED07FC-A915-41FC-921C-1CF036D5098E}");
    public static readonly Guid ExplorerViewGuid = new Guid("{DAF1E166-7DC0-453A-B77C-511B92EB5704}");
    public static readonly Guid DataViewGuid = new Guid("{CCC0BF73-1F10-4D00-8406-F3172A75A6E0}");
    public static readonly Guid SchemaViewGuid = new Guid("{EDB2F463-F3FA-41F1-A9BF-0B58F27F61B8}");
    public static readonly Guid QueryViewGuid = new Guid("{5AA2000E-7B79-405B-BDAC-A42D6C52097F}");
    public static readonly Guid ResultViewGuid = new Guid("{BA220613-7F54-47fd-8AA0-BCAE606AC35D}");
    public static readonly Guid DesignViewGuid = new Guid("{2E672CC2-AA16-4aa7-A9A7-8A86ED4C34D0}");
    public static readonly Guid ReportViewGuid = new Guid("{91028806-2107-4d59-92A2-8D4875D51B1F}");
    public static readonly Guid ProfilerViewGuid = new Guid("{DC01C37F-5BFB-46C4-AA29-123E74FC9B7B}");
    public static readonly Guid CompareViewGuid = new Guid("{22FAD0BA-CC6D-49EE-9C0C-0A12BA977E93}");

    public static readonly Guid TextViewGuid = new Guid("{34E76E81-EE4A-11D0-AE2E-00A0C90FFFC3}");
    public static readonly Guid CodeViewGuid = new Guid("{25F7E850-FFA1-11D0-B63F-00A0C922E851}");
    public static readonly Guid OutputViewGuid = new Guid("{EEFA5220-E298-11D0-8F78-00A0C9110057}");
    public static readonly Guid PropertiesViewGuid = new Guid("{D78612C7-9962-4B83-95D9-268046DAD23A}");
    public static readonly Guid ToolboxViewGuid = new Guid("{6B756468-B215-4468-8EEC-53A50F1E4FED}");

    public static readonly Guid SearchViewGuid = new Guid("{EE938E4B-A05F-41CE-AA85-35B9636AD8C5}");
    public static readonly Guid HistoryViewGuid = new Guid("{6B4050CF-886B-47B7-8980-890EA0061F4B}");
    public static readonly Guid TaskViewGuid = new Guid("{66042C70-062A-4297-A321-E86F94885B00}");
    public static readonly Guid LogViewGuid = new Guid("{4F1C24DB-B716-4A32-A7D9-43284312524D}");
}
