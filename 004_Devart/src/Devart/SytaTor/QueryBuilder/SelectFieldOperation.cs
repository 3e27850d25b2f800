/*
 * Undoable change to a field model. The constructor snapshots clones of both the requested values
 * and the model's current values, so Execute and Undo reapply them regardless of later edits to
 * either object.
 */
using Devart.Diagram;

namespace Devart.SytaTor.QueryBuilder
{
	internal class SelectFieldOperation : Operation
	{
		private readonly IFieldModel fNewModelValues;
		private readonly IFieldModel fOldModelValues;

		public SelectFieldOperation(IModel model, IFieldModel newModelValues)
			: base(model)
		{
			fNewModelValues = newModelValues.Clone();
			fOldModelValues = ((IFieldModel)model).Clone();
		}

		public override string Name
		{
			get { return string.Empty; }
		}

		protected override void Execute()
		{
			base.Execute();
			fNewModelValues.AssignTo((IFieldModel)Model);
		}

		protected override void Undo()
		{
			base.Undo();
			fOldModelValues.AssignTo((IFieldModel)Model);
		}
	}
}
