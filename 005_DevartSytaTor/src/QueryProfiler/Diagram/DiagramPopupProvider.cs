/*
 * Adds diagram commands once the base initialization has run: a zoom submenu holding zoom in, zoom
 * out, zoom to fit and one entry per predefined scale, then export to image, print, plan node
 * properties and save execution plan.
 */
using System.Globalization;

using Devart.Diagram;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.QueryProfiler.Diagram
{
	public class DiagramPopupProvider : PopupProvider
	{
		private Devart.Diagram.Diagram diagram;

		public DiagramPopupProvider()
		{
		}

		public Devart.Diagram.Diagram Diagram
		{
			get { return this.diagram; }
			set
			{
				this.diagram = value;
			}
		}

		protected override void Initialize(string commandGroup, string commandPrefix)
		{
			base.Initialize(commandGroup, commandPrefix);

			// When the Diagramming feature is unavailable, only the base commands stay registered.
			if (!ServiceManager.Features.IsAvailable("Diagramming"))
				return;

			this.RegisterCommandInfo("ZoomMenu", "Diagram", 20, CommandBarControlType.Menu);

			this.RegisterCommandInfo("ZoomIn", "Diagram", "ZoomMenu", "Diagram", 10, CommandBarControlType.Button);
			this.RegisterCommandInfo("ZoomOut", "Diagram", "ZoomMenu", "Diagram", 20, CommandBarControlType.Button);
			this.RegisterCommandInfo("ZoomToFit", "Diagram", "ZoomMenu", "Diagram", 30, CommandBarControlType.Button);

			// Scale entries take order 100 plus their index, so they sort after ZoomToFit at 30;
			// scales of 50, 100 and 200 would give ZoomTo50, ZoomTo100 and ZoomTo200 the orders
			// 100, 101 and 102.
			for (int i = 0; i < Devart.SytaTor.CommonCommands.PredefinedScales.Length; i++)
			{
				int scale = Devart.SytaTor.CommonCommands.PredefinedScales[i];
				this.RegisterCommandInfo(string.Format(CultureInfo.CurrentCulture, "ZoomTo{0}", scale), "Diagram", "ZoomMenu", "Diagram", 100 + i, CommandBarControlType.Button);
			}

			this.RegisterCommandInfo("ExportToImage", "Diagram", 35, CommandBarControlType.Button);
			this.RegisterCommandInfo("Print", "Diagram", 40, CommandBarControlType.Button);

			this.RegisterCommandInfo(
				Devart.SytaTor.CommonCommands.PlanNodeProperties,
				"Diagram",
				41, CommandBarControlType.Button);

			this.RegisterCommandInfo(Devart.SytaTor.CommonCommands.ProfilerSaveExecutionPlan, "Diagram",
				45, CommandBarControlType.Button);
		}
	}
}
