using System;
using System.Linq;
using Devart.Diagram;
using Devart.SytaTor.SqlServer.Profiler.Models;
using Devart.Shell;

namespace Devart.SytaTor.SqlServer.Profiler
{
	/// <summary>
	/// Keeps the diagram's current cost mode and line-width mode and applies changes to the
	/// diagram. The property setters ignore values equal to the current one. RestoreStates
	/// re-applies both modes unconditionally, for example after the diagram's models have been
	/// replaced.
	/// </summary>
	internal class ProfilerService
	{
		#region Fields

		private Devart.Diagram.Diagram diagram;

		private CostTypeState costTypeState;
		private LineWidthTypeState lineWidthTypeState;

		public ProfilerService(Devart.Diagram.Diagram diagram)
		{
			Guard.ArgumentNotNull(diagram, "diagram");
			this.diagram = diagram;
			// Defaults are operator cost and row-based line width.
			costTypeState = CostTypeState.CostOperator;
			lineWidthTypeState = LineWidthTypeState.LineWidthRows;
		}

		#endregion

		#region Properties

		public CostTypeState CostType
		{
			get { return costTypeState; }
			set
			{
				if (costTypeState == value)
				{
					return;
				}
				Change(value);
			}
		}

		public LineWidthTypeState LineWidthType
		{
			get { return lineWidthTypeState; }
			set
			{
				if (lineWidthTypeState == value)
				{
					return;
				}
				Change(value);
			}
		}

		#endregion

		#region Events

		public event EventHandler<EventArgs<CostTypeState>> CostTypeChanged;
		public event EventHandler<EventArgs<LineWidthTypeState>> LineWidthTypeChanged;

		#endregion

		#region Methods

		/// <summary>
		/// Bypasses the equality checks in the setters, so the current modes are pushed to whatever
		/// links the diagram holds now and both events fire.
		/// </summary>
		public void RestoreStates()
		{
			Change(costTypeState);
			Change(lineWidthTypeState);
		}

		private void Change(LineWidthTypeState value)
		{
			lineWidthTypeState = value;

			// Only OperationLinkModel items that are direct children of the root model are
			// updated; ToList takes a snapshot before any link is changed.
			foreach (var link in ((ITreeItem<IModel>)diagram.ModelService.RootModel).Children.OfType<OperationLinkModel>().ToList())
			{
				link.LineWidthState = lineWidthTypeState;
			}
			if (LineWidthTypeChanged != null)
			{
				LineWidthTypeChanged(this, new EventArgs<LineWidthTypeState>(lineWidthTypeState));
			}
			// A redraw is requested after the change event has been raised, so handlers run before
			// the diagram repaints.
			diagram.ViewService.DrawService.Update();
		}

		private void Change(CostTypeState value)
		{
			// Cost mode changes touch no models and cause no redraw here; they only raise
			// CostTypeChanged.
			costTypeState = value;

			if (CostTypeChanged != null)
			{
				CostTypeChanged(this, new EventArgs<CostTypeState>(costTypeState));
			}
		}

		#endregion
	}
}
