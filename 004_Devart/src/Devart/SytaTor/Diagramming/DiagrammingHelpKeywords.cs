/*
 * Holds the help keyword strings for diagram options, export, the virtual relation manager and the
 * overview. The static constructor registers them once, on first use of the class. It does so only
 * when there is no shell or the shell's IdeType is None: one table maps three keywords to SytaTor
 * help keywords, and a web table maps five keywords to page names.
 */
using System.Collections;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.Diagramming
{
  internal class DiagrammingHelpKeywords
  {
    /// <summary>
    /// Static field initializers run before this body, so the keyword strings are already set when
    /// the tables are built.
    /// </summary>
    static DiagrammingHelpKeywords()
    {
      // If a shell exists with any other IdeType, neither table is added.
      if(ServiceManager.Shell == null || ServiceManager.Shell.IdeType == IdeType.None)
      {
        CommonHelpKeywords.AddKeywordTable(new Hashtable()
                                           {
                                             { ExportDiagramToImage, SytaTorHelpKeywords.DatabaseDiagramOptionsMainImageExport },
                                             { VirtualRelationManager, SytaTorHelpKeywords.VirtualRelationManager },
                                             { DiagramOverview, SytaTorHelpKeywords.DiagramOverview }
                                           });

        #region Web keywords
        CommonHelpKeywords.AddWebKeywordTable(new Dictionary<string, string>()
                                              {
                                                { OptionsDiagrammingPage, "Page_Database_Diagram_Options_Dialog_Box" },
                                                { OptionsDiagrammingPrint, "Print_Database_Diagram_Options_Dialog_Box" },
                                                { ExportDiagramToImage, "NoWebPageFound:keyword=" + ExportDiagramToImage },
                                                { VirtualRelationManager, "Virtual_Relation_Manager_Window" },
                                                { DiagramOverview, "Diagram_Overview_Window" }
                                              });
        #endregion
      }
    }

    /// <summary>
    /// Both options keywords appear only in the web table.
    /// </summary>
    public static readonly string OptionsDiagrammingPage = "Devart.SytaTor.Options.DatabaseDiagram.Page";
    public static readonly string OptionsDiagrammingPrint = "Devart.SytaTor.Options.DatabaseDiagram.Print";

    public static readonly string ExportDiagramToImage = "Devart.SytaTor.ExportDiagram";
    public static readonly string VirtualRelationManager = "Devart.SytaTor.DatabaseDiagram.VirtualRelationManager";
    public static readonly string DiagramOverview = "Devart.SytaTor.Diagram.DiagramOverview";
  }
}
