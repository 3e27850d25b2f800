/*
 * Registers help keywords for diagramming windows and option pages with the shared keyword
 * registry when the class is first used. Three keywords get numeric help IDs, and all five get web
 * page names.
 */
using System.Collections;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.Diagramming
{
  internal class DiagrammingHelpKeywords
  {
    private const string Prefix = "Devart.SytaTor.";

    public static readonly string OptionsDiagrammingPage = "Devart.SytaTor.Options.DatabaseDiagram.Page";
    public static readonly string OptionsDiagrammingPrint = "Devart.SytaTor.Options.DatabaseDiagram.Print";
    public static readonly string ExportDiagramToImage = Prefix + "ExportDiagram";
    public static readonly string VirtualRelationManager = Prefix + "DatabaseDiagram.VirtualRelationManager";
    public static readonly string DiagramOverview = Prefix + "Diagram.DiagramOverview";

    static DiagrammingHelpKeywords()
    {
      // Registration is skipped only when a shell exists and is not Visual Studio; with no shell
      // yet, both tables are still registered.
      if (ServiceManager.Shell != null && ServiceManager.Shell.IdeType != IdeType.VisualStudio)
        return;
      
      CommonHelpKeywords.AddKeywordTable(new Hashtable{
        {ExportDiagramToImage, 462},
        {VirtualRelationManager, 484},
        {DiagramOverview, 488}
      });

      AddWebKeywords();
    }

    private static void AddWebKeywords()
    {
      // The two option keywords appear only in this web table, not in the numeric table.
      CommonHelpKeywords.AddWebKeywordTable(new Dictionary<string, string>()
      {
        {OptionsDiagrammingPage, "Page_Database_Diagram_Options_Dialog_Box"},
        {OptionsDiagrammingPrint, "Print_Database_Diagram_Options_Dialog_Box"},
        {ExportDiagramToImage, "NoWebPageFound:keyword=Devart.SytaTor.ExportDiagram"},
        {VirtualRelationManager, "Virtual_Relation_Manager_Window"},
        {DiagramOverview, "Diagram_Overview_Window"}
      });
    }
  }
}
