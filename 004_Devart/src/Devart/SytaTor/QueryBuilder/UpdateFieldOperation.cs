/*
 * An undoable operation that swaps a field model between two snapshots. Construction clones the
 * given origin as startState and the model's current state as endState. Execute assigns startState
 * to the model, and Undo assigns endState back.
 */
using Devart.Diagram;

namespace Devart.SytaTor.QueryBuilder
{
    internal class UpdateFieldOperation : Devart.Diagram.Operation
    {
        private readonly IFieldModel startState;
        private readonly IFieldModel endState;

        public UpdateFieldOperation(IModel model, IFieldModel origin)
            : base(model)
        {
            this.startState = origin.Clone();
            this.endState = ((IFieldModel)model).Clone();
        }

        public override string Name
        {
            get { return string.Empty; }
        }

        protected override void Execute()
        {
            base.Execute();
            startState.AssignTo((IFieldModel)Model);
        }

        protected override void Undo()
        {
            base.Undo();
            endState.AssignTo((IFieldModel)Model);
        }
    }
}
