/*
 * Records a field change as an undoable operation: it clones the incoming field and the model as
 * they are at construction, then copies one clone or the other onto the model on Execute or Undo.
 */
using Devart.SytaTor.QueryBuilder;
using Devart.Diagram;
using System.Runtime.CompilerServices;

namespace FieldOperations
{
  internal class FieldAssignOperation : Operation
  {
    private readonly IFieldModel newField;
    private readonly IFieldModel oldField;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public FieldAssignOperation(IModel model, IFieldModel field)
      : base(model)
    {
      this.newField = field.Clone();
      // The model must itself be an IFieldModel; cloning it here keeps its state from before any
      // Execute, and Undo restores that state.
      this.oldField = ((IFieldModel) model).Clone();
    }

    public override string Name
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get
      {
        return string.Empty;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void Execute()
    {
      base.Execute();
      IFieldModel model = (IFieldModel) base.Model;
      this.newField.AssignTo(model);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void Undo()
    {
      base.Undo();
      IFieldModel model = (IFieldModel) base.Model;
      this.oldField.AssignTo(model);
    }
  }
}
