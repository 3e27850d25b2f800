/*
 * Routes the execution-plan diagram's menu commands in the SQL profiler to handlers. Each command
 * name is registered with an invoke handler that acts and an update handler that sets its enabled,
 * visible and checked state. The cost and line-width choices live in the shared ProfilerService:
 * invoke handlers write its CostType or LineWidthType, and update handlers read the value back to
 * tick the matching item. Missing-index details, printing, plan-node properties and zoom are
 * registered alongside, and two actions are registered by type.
 */
using System;
using Devart.Diagram;
using Devart.Shell;

namespace Devart.SytaTor.SqlServer.Profiler
{
	/// <summary>
	/// A calls dispatcher for diagram commands in SQL profiler
	/// </summary>
	internal class ProfilerDiagramCommandHandlers : DiagramCommandHandlers
	{
		public ProfilerDiagramCommandHandlers(Devart.Diagram.Diagram diagram, DiagramPopupProvider popupProvider) :
			base(diagram, null, popupProvider)
		{
		}

		/// <summary>
		/// The menu-parent commands ProfilerCostByMenu and ProfilerLineWidthesByMenu get no invoke
		/// handler, only an update that keeps them shown. The four cost commands share
		/// CostType_Update and the two line-width commands share LineWidthType_Update, and both
		/// pick their value from the command name. A command registered here under a new name must
		/// therefore also be added to those lookups, or its update throws.
		/// </summary>
		protected override void RegisterAllCommandHandlers()
		{
			this.RegisterCommandHandlers("ProfilerCostByMenu", "Diagram", null, this.Cost_Update);
			this.RegisterCommandHandlers("CostNone", "Diagram", CostNone_Invoke, CostType_Update);
			this.RegisterCommandHandlers("CostCPU", "Diagram", CostCPU_Invoke, CostType_Update);
			this.RegisterCommandHandlers("CostIO", "Diagram", CostIO_Invoke, CostType_Update);
			this.RegisterCommandHandlers("CostTotal", "Diagram", CostTotal_Invoke, CostType_Update);

			this.RegisterCommandHandlers("ProfilerLineWidthesByMenu", "Diagram", null, this.LineWidth_Update);
			this.RegisterCommandHandlers("ProfilerLineWidthRows", "Diagram", LineWidthRows_Invoke, LineWidthType_Update);
			this.RegisterCommandHandlers("ProfilerLineWidthDataSize", "Diagram", LineWidthDataSize_Invoke, LineWidthType_Update);

			RegisterZoomCommandHandlers();

			RegisterCommandHandlers("MissingIndexDetails", "Diagram", MissingIndexDetails_Invoke, MissingIndexDetails_Update);
			RegisterCommandHandlers("Print", "Diagram", Print_Invoke, Print_Update);
			RegisterCommandHandlers("PlanNodeProperties", "Diagram", Properties_Invoke, Properties_Update);
		}

		protected override void RegisterActions()
		{
			this.RegisterAction(typeof(ExportToImageAction), "ExportToImage", "Diagram");
			this.RegisterAction(typeof(SaveExecutionPlanAction), "ProfilerSaveExecutionPlan", "Diagram");
		}

		private void MissingIndexDetails_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			// Opens a new SQL code document named from the missing-index caption and shows it in a
			// window before filling its text with the statements built by the plan's root model.
			ISqlDocument document = (ISqlDocument)ServiceManager.Documents.CreateDocument(
				DocumentUtils.GenerateSqlMoniker(MsSqlProfilerSR.MissingIndex, "Code"),
				"Code");

			ServiceManager.Windows.CreateDocumentWindow(document);
			// Assumes the diagram root is a PlanRootModel; the cast throws otherwise.
			PlanRootModel root = (PlanRootModel)Diagram.ModelService.RootModel;
			document.Sql = root.GetSqlOfMissingIndexes();
		}

		private void MissingIndexDetails_Update(ICommand command, ref CommandStatus status, object instance)
		{
			PlanRootModel root = (PlanRootModel)Diagram.ModelService.RootModel;
			// The command is hidden as well as disabled when the plan reports no missing indexes.
			command.Enabled = command.Visible = root.HasMissingIndexes();
		}

		private void Print_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			DiagramCommandHandlers.Print(this.Diagram);
		}

		private void Print_Update(ICommand command, ref CommandStatus status, object instance)
		{
			command.Enabled = command.Visible = true;
		}

		private void Properties_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			ServiceManager.PropertyBrowser.Window.Activate();
			// Only this handler reports the command as invoked through the status argument.
			status = CommandStatus.Invoked;
		}

		private void Properties_Update(ICommand command, ref CommandStatus status, object instance)
		{
			command.Enabled = command.Visible = true;
		}

		private void Cost_Update(ICommand command, ref CommandStatus status, object instance)
		{
			command.Visible = command.Enabled = true;
		}

		private void CostType_Update(ICommand command, ref CommandStatus status, object instance)
		{
			CostTypeState costType;
			// Maps the command name to the cost state it stands for; CostTotal maps to
			// CostOperator, matching CostTotal_Invoke.
			if (String.Equals(command.Name, "CostNone", StringComparison.Ordinal))
			{
				costType = CostTypeState.CostNone;
			}
			else if (String.Equals(command.Name, "CostIO", StringComparison.Ordinal))
			{
				costType = CostTypeState.CostIO;
			}
			else if (String.Equals(command.Name, "CostCPU", StringComparison.Ordinal))
			{
				costType = CostTypeState.CostCPU;
			}
			else if (String.Equals(command.Name, "CostTotal", StringComparison.Ordinal))
			{
				costType = CostTypeState.CostOperator;
			}
			else
			{
				// Reached only if this update is registered for a name not listed above.
				throw new InvalidOperationException(
					String.Format("Unexpected name of command '{0}'.", command.Name));
			}

			ProfilerService service = ControllerService.GetService<ProfilerService>();
			
			// Only the item matching the service's current cost type is checked, so the four cost
			// items act as a single choice.
			command.Checked = service.CostType == costType;
			command.Visible = command.Enabled = true;
		}

		private void LineWidth_Update(ICommand command, ref CommandStatus status, object instance)
		{
			command.Visible = command.Enabled = true;
		}

		private void LineWidthType_Update(ICommand command, ref CommandStatus status, object instance)
		{
			LineWidthTypeState lineWidthType;
			// Same name-to-state mapping as the cost update, for the two line-width commands; any
			// other name throws.
			if (String.Equals("ProfilerLineWidthRows", command.Name, StringComparison.Ordinal))
			{
				lineWidthType = LineWidthTypeState.LineWidthRows;
			}
			else if (String.Equals("ProfilerLineWidthDataSize", command.Name, StringComparison.Ordinal))
			{
				lineWidthType = LineWidthTypeState.LineWidthDataSize;
			}
			else
			{
				throw new InvalidOperationException(
					String.Format("Unexpected name of command '{0}'.", command.Name));
			}

			ProfilerService service = ControllerService.GetService<ProfilerService>();
			command.Checked = service.LineWidthType == lineWidthType;
			command.Visible = command.Enabled = true;
		}

		/// <summary>
		/// Each invoke handler only writes the chosen value to the shared ProfilerService; the next
		/// update pass reads it back to move the check mark.
		/// </summary>
		private void CostNone_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			ControllerService.GetService<ProfilerService>().CostType = CostTypeState.CostNone;
		}

		private void CostCPU_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			ControllerService.GetService<ProfilerService>().CostType = CostTypeState.CostCPU;
		}

		private void CostIO_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			ControllerService.GetService<ProfilerService>().CostType = CostTypeState.CostIO;
		}

		private void CostTotal_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			ControllerService.GetService<ProfilerService>().CostType = CostTypeState.CostOperator;
		}

		private void LineWidthRows_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			ControllerService.GetService<ProfilerService>().LineWidthType = LineWidthTypeState.LineWidthRows;
		}

		private void LineWidthDataSize_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			ControllerService.GetService<ProfilerService>().LineWidthType = LineWidthTypeState.LineWidthDataSize;
		}
	}
}
