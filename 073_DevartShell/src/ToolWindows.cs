using System;

namespace Devart.Shell {
  /// <summary>
  /// GUIDs that identify tool windows. Layouts and FindToolWindow look windows up by these values,
  /// so they must stay stable.
  /// </summary>
  internal static class ToolWindows {
    public readonly static Guid StartPage = new Guid("{22FAD0BA-CC6D-49EE-9C0C-0A12BA977E93}");
    public readonly static Guid Output = new Guid("{34E76E81-EE4A-11D0-AE2E-00A0C90FFFC3}");
    public readonly static Guid Outline = new Guid("{25F7E850-FFA1-11D0-B63F-00A0C922E851}");
    public readonly static Guid PropertyBrowser = new Guid("{EEFA5220-E298-11D0-8F78-00A0C9110057}");
    public readonly static Guid ErrorList = new Guid("{D78612C7-9962-4B83-95D9-268046DAD23A}");
    public readonly static Guid FindReplace = new Guid("{6B756468-B215-4468-8EEC-53A50F1E4FED}");
    public readonly static Guid FindResults = new Guid("{EE938E4B-A05F-41CE-AA85-35B9636AD8C5}");
    public readonly static Guid Explorer = new Guid("{FCED07FC-A915-41FC-921C-1CF036D5098E}");
    public readonly static Guid FindObjectResults = new Guid("{CCC0BF73-1F10-4D00-8406-F3172A75A6E0}");
    public readonly static Guid TestResults = new Guid("{4E2C7A1B-3F6D-4B8E-9A05-7C1D2E3F4A51}");
    public readonly static Guid TestManager = new Guid("{9B3D5F17-2A4C-4E6B-8D90-1F2E3D4C5B62}");
    // The code snippets window (022's ZalbeLiaModule shows it); the id is the studio's own.
    public readonly static Guid CodeSnippets = new Guid("{561F236F-250A-4BD9-9DA1-78F152584210}");
    // The project explorer and object view of the Visual Studio package shell (078's ProjectUI shows them; the
    // ids 078's UISettings.cs gives them, whose class is the other copy of this one).
    public readonly static Guid ProjectManager = new Guid("{3AE79031-E1BC-11D0-8F78-00A0C9110057}");
    public readonly static Guid ObjectView = new Guid("{D08E2AFE-44CE-4F20-85EB-139366571570}");
  }
}
