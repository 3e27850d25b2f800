using Devart.Diagram;
using Devart.SytaTor.QueryBuilder;

namespace QueryBuilderSupport
{
	/// <summary>
	/// Undoable replacement of a field's state; both snapshots are cloned at construction, so later
	/// edits to the source do not change them.
	/// </summary>
	internal class FieldAssignOperation : Operation
	{
		private readonly IFieldModel newState;

		private readonly IFieldModel oldState;

		public override string Name => string.Empty;

		public FieldAssignOperation(IModel model, IFieldModel source)
			: base(model)
		{
			newState = source.Clone();
			// The old state is captured before Execute, so Undo restores the field as it was when
			// the operation was created.
			oldState = ((IFieldModel)model).Clone();
		}

		protected override void Execute()
		{
			base.Execute();
			newState.AssignTo((IFieldModel)base.Model);
		}

		protected override void Undo()
		{
			base.Undo();
			oldState.AssignTo((IFieldModel)base.Model);
		}
	}
}
