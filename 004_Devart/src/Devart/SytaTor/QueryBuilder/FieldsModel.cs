/*
 * A container for field models that subscribes to each added child's Changed event and re-raises
 * it as FieldChanged. One handler on the container then sees edits to any field.
 */
using System;
using Devart.Diagram;

namespace Devart.SytaTor.QueryBuilder
{
   public class FieldsModel : Model
   {
      public FieldsModel() : base()
      {
      }

      public void InsertChild(int index, IModel child)
      {
         AddChild(child);
         child.Index = index;
      }

      public override void AddChild(IModel child)
      {
         child.Changed += new ModelChangeEventHandler(OnFieldChanged);

         base.AddChild(child);
      }

      public event ModelChangeEventHandler FieldChanged;

      private void OnFieldChanged(object sender, ModelChangeEventArgs e)
      {
         FieldChanged?.Invoke(sender, e);
      }
   }
}
