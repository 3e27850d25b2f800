/*
 * Forwards diagram hint requests to ShowHint subscribers as DiagramHintEventArgs carrying the
 * hovered model; with no subscriber, nothing happens.
 */
using System;
using Devart.Diagram;

namespace Devart.SytaTor.SqlServer.Profiler
{
	internal class ProfilerDiagramToolTipService
	{
		#region Methods

		public void ShowModelTooltip(DiagramHintEventArgs args)
		{
			if (ShowHint != null)
			{
				ShowHint(this, args);
			}
		}


		public event EventHandler<DiagramHintEventArgs> ShowHint;

		#endregion
	}


	internal class DiagramHintEventArgs : EventArgs
	{
		public DiagramHintEventArgs(IModel model)
		{
			Model = model;
		}
		#region Properties

		public IModel Model { get; private set; }
		#endregion
	}
}
