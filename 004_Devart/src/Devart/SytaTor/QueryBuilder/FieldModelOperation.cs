/*
 * Wraps a change to a field model as an undoable operation. The constructor keeps two clones, one
 * of the passed field and one of the model's current state. Execute copies the first onto the
 * model, and Undo copies the second back.
 */
namespace Devart.SytaTor.QueryBuilder
{
    using Devart.Diagram;
    using System;

    /// <summary>
    /// An action that allows you to change the IFieldModel field
    /// </summary>
    internal class FieldModelOperation : Operation
    {
        private readonly IFieldModel oldFild;
        private readonly IFieldModel newFild;
    		
        public FieldModelOperation(IModel model, IFieldModel newFild) : base(model)
        {
            this.oldFild = newFild.Clone();       
            this.newFild = ((IFieldModel)model).Clone();
        }

        public override string Name => String.Empty;

        protected override void Execute()
        {
            base.Execute();
            oldFild.AssignTo((IFieldModel)Model);
        }

        protected override void Undo()
        {
            base.Undo();
            newFild.AssignTo((IFieldModel)Model);
        }

    }
}
