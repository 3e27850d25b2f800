using System;
using Devart.Diagram;

namespace Devart.SytaTor.QueryBuilder
{
	/// <summary>
	/// Represents <see cref="ToggleInSelectCommand"/> aggregate action for.
	/// </summary>
	/// <remarks>
	/// Executing this action results in toggling the <see cref="SelectFieldModel.InSelect"/> field to <b>false</b>.
	/// </remarks>
	internal class UnselectFieldAction : AggregateAction
	{
		/// <summary>
		/// Creates a new instance of <b>UnselectFieldAction</b>.
		/// </summary>
		/// <param name="controllerService">Controller's which this action will belong to. The <see cref="Action.ControllerService"/> property will be set to this value.</param>
		public UnselectFieldAction(ControllerService controllerService)
			: base(controllerService)
		{
		}

		/// <summary>
		/// Name of the action.
		/// </summary>
		public override string Name
		{
			get
			{
				return Devart.SytaTor.QueryBuilder.QueryBuilderSR.ActionUnselectField;
			}
		}

		/// <summary>
		/// Cached after the first call; one ToggleInSelectCommand(false) is shared by every
		/// execution of this action.
		/// </summary>
		Command unselectFieldCommand = null;

		/// <summary>
		/// Returns the cached instance of <see cref="ToggleInSelectCommand"/>.
		/// </summary>
		/// <remarks>
		/// The method is non static therefore it enables interception of the call and replacement of the returned value in a derived class.
		/// </remarks>
		protected override Command GetAggregateCommand()
		{
			if (unselectFieldCommand == null)
			{
				// Passing false sets the target state to excluded, regardless of the current
				// value.
				unselectFieldCommand = new ToggleInSelectCommand(false);
			}

			return unselectFieldCommand;
		}
	}
}
