using System;
using Devart.Diagram;

namespace Devart.SytaTor.QueryBuilder
{
	/// <summary>
	/// Represents <see cref="ToggleInSelectCommand"/> aggregate action for.
	/// </summary>
	/// <remarks>
	/// Executing this action results in toggling the <see cref="SelectFieldModel.InSelect"/> field to <b>true</b>.
	/// </remarks>
	internal class SelectFieldAction : AggregateAction
	{
		/// <summary>
		/// Creates a new instance of <b>SelectFieldAction</b>.
		/// </summary>
		/// <param name="controllerService">Controller's which this action will belong to. The <see cref="Action.ControllerService"/> property will be set to this value.</param>
		public SelectFieldAction(ControllerService controllerService)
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
				return QueryBuilderSR.ActionSelectField;
			}
		}

		/// <summary>
		/// Cached after the first call; one ToggleInSelectCommand(true) is shared by every
		/// execution of this action.
		/// </summary>
		Command selectFieldCommand = null;

		/// <summary>
		/// Returns the cached instance of <see cref="ToggleInSelectCommand"/>.
		/// </summary>
		/// <remarks>
		/// The method is non static therefore it enables interception of the call and replacement of the returned value in a derived class.
		/// </remarks>
		protected override Command GetAggregateCommand()
		{
			if (selectFieldCommand == null)
			{
				// Passing true sets the target state to included, not a flip of the current value.
				selectFieldCommand = new ToggleInSelectCommand(true);
			}

			return selectFieldCommand;
		}
	}
}
