/*
 * Registers the commands of a popup for a diagram, all in the "Diagram" group: a cost submenu, a
 * line-width submenu, a zoom submenu that also holds one entry per predefined scale, and a set of
 * standalone buttons. Setting the Diagram property builds a ProfilerDiagramCommandHandlers bound
 * to that diagram and to this provider.
 */
using System.Globalization;

using Devart.Diagram;
using Devart.Shell;
using Devart.Shell.Common;

using devCommands = global::Devart.SytaTor.CommonCommands;

namespace Devart.SytaTor.SqlServer.Profiler
{
  internal class DiagramPopupProvider : PopupProvider
  {
    /// <summary>
    /// Stays null until Diagram is first assigned, and is replaced on each later assignment.
    /// </summary>
    private ProfilerDiagramCommandHandlers commandHandlers = null;
    private Devart.Diagram.Diagram diagram = null;

    public DiagramPopupProvider()
    {
    }

    public Devart.Diagram.Diagram Diagram
    {
      get { return this.diagram; }
      // Every assignment, null included, makes a new handler object from the new value, so
      // handlers never keep a diagram that has been replaced.
      set
      {
        this.diagram = value;
        this.commandHandlers = new ProfilerDiagramCommandHandlers(this.diagram, this);
      }
    }

    protected override void Initialize(string commandGroup, string commandPrefix)
    {
      // The base setup runs first, and only then are the entries of this popup registered on top
      // of it.
      base.Initialize(commandGroup, commandPrefix);

      const string ProfilerGroup = "Diagram";
      
      //Cost by
      base.RegisterCommandInfo("ProfilerCostByMenu", ProfilerGroup, 1);
      // Child entries name their parent submenu and its group, here ProfilerCostByMenu in
      // "Diagram", followed by a number and a button control type.
      base.RegisterCommandInfo("CostCPU", ProfilerGroup, "ProfilerCostByMenu", ProfilerGroup, 10, CommandBarControlType.Button);
      base.RegisterCommandInfo("CostIO", ProfilerGroup, "ProfilerCostByMenu", ProfilerGroup, 20, CommandBarControlType.Button);
      base.RegisterCommandInfo("CostTotal", ProfilerGroup, "ProfilerCostByMenu", ProfilerGroup, 30, CommandBarControlType.Button);
      base.RegisterCommandInfo("CostNone", ProfilerGroup, "ProfilerCostByMenu", ProfilerGroup, 40, CommandBarControlType.Button);

      //Line Width
      base.RegisterCommandInfo("ProfilerLineWidthesByMenu", ProfilerGroup, 10);
      base.RegisterCommandInfo("ProfilerLineWidthRows", ProfilerGroup, "ProfilerLineWidthesByMenu", ProfilerGroup, 10, CommandBarControlType.Button);
      base.RegisterCommandInfo("ProfilerLineWidthDataSize", ProfilerGroup, "ProfilerLineWidthesByMenu", ProfilerGroup, 10, CommandBarControlType.Button);

      //Diagram commands
      base.RegisterCommandInfo("ZoomMenu", ProfilerGroup, 20);
      base.RegisterCommandInfo("ZoomIn", ProfilerGroup, "ZoomMenu", ProfilerGroup, 10, CommandBarControlType.Button);
      base.RegisterCommandInfo("ZoomOut", ProfilerGroup, "ZoomMenu", ProfilerGroup, 20, CommandBarControlType.Button);
      base.RegisterCommandInfo("ZoomToFit", ProfilerGroup, "ZoomMenu", ProfilerGroup, 30, CommandBarControlType.Button);

      // One entry per scale: with scales {50, 200} this registers ZoomTo50 with 100 and ZoomTo200
      // with 101, numerically after ZoomIn, ZoomOut and ZoomToFit (10–30).
      for (int i = 0; i < devCommands.PredefinedScales.Length; ++i)
      {
        int factor = devCommands.PredefinedScales[i];
        base.RegisterCommandInfo(string.Format(CultureInfo.CurrentCulture, "ZoomTo{0}", factor), ProfilerGroup, "ZoomMenu", ProfilerGroup, 100 + i, CommandBarControlType.Button);
      }

      // These top-level buttons name no parent submenu.
      base.RegisterCommandInfo("MissingIndexDetails", ProfilerGroup, 30, CommandBarControlType.Button);
      base.RegisterCommandInfo("ExportToImage", ProfilerGroup, 35, CommandBarControlType.Button);
      base.RegisterCommandInfo("Print", ProfilerGroup, 40, CommandBarControlType.Button);
      base.RegisterCommandInfo("PlanNodeProperties", ProfilerGroup, 41, CommandBarControlType.Button);
      base.RegisterCommandInfo("ProfilerSaveExecutionPlan", ProfilerGroup, 45, CommandBarControlType.Button);
    }
  }
}
