/*
 * Models one field row of a DML table shape, 100 by 18 pixels, holding a name, column type,
 * filter, key type and a three-state check. Most setters wrap the assignment in
 * BeginUpdate/EndUpdate with a ModelChange that carries the property name and its old and new
 * values, so observers see each edit. HasCheck and IsMultiField are plain assignments and record
 * no change. AssignTo, Clone and IsEqual take an IFieldModel but cast it to DmlFieldModel, so they
 * work only between instances of this class.
 */
using System.Windows.Forms;
using Devart.Diagram;

namespace Devart.SytaTor.QueryBuilder
{
   public class DmlFieldModel : Model, IFieldModel
   {
      private string name;
      private string columnType;
      private string filter;
      private CheckState checkState;
      private KeyType keyType;
      private bool hasCheck;
      private bool isMultiField;

      public DmlFieldModel()
      {
         Size = new SizeD(100, 18, MeasurementUnits.PixelUnit);
      }

      [System.ComponentModel.DefaultValue("")]
      public string Name
      {
         get => name;
         set
         {
            BeginUpdate(new ModelChange("Name", name, value));
            name = value;
            EndUpdate();
         }
      }

      public bool HasCheck
      {
         get => hasCheck;
         set
         {
            hasCheck = value;
         }
      }

      [System.ComponentModel.DefaultValue(CheckState.Unchecked)]
      public CheckState CheckState
      {
         get => checkState;
         set
         {
            BeginUpdate(new ModelChange("CheckState", checkState, value));
            checkState = value;
            EndUpdate();
         }
      }

      /// <summary>
      /// Maps the interface's boolean onto CheckState. Only Checked reads as true, so Indeterminate
      /// reports false, and writing false always gives Unchecked, never Indeterminate.
      /// </summary>
      bool IFieldModel.Selected
      {
         get => (CheckState == CheckState.Checked);
         set => CheckState = (value) ? CheckState.Checked : CheckState.Unchecked;
      }

      public bool IsSpecial => IsMultiField;

      [System.ComponentModel.DefaultValue(KeyType.None)]
      public KeyType KeyType
      {
         get => keyType;
         set
         {
            BeginUpdate(new ModelChange("KeyType", keyType, value));
            keyType = value;
            EndUpdate();
         }
      }

      [System.ComponentModel.DefaultValue("")]
      public string ColumnType
      {
         get => columnType;
         set
         {
            BeginUpdate(new ModelChange("ColumnType", columnType, value));
            columnType = value;
            EndUpdate();
         }
      }

      [System.ComponentModel.DefaultValue("")]
      public string Filter
      {
         get => filter;
         set
         {
            BeginUpdate(new ModelChange("Filter", filter, value));
            filter = value;
            EndUpdate();
         }
      }

      public bool IsMultiField
      {
         get => isMultiField;
         set => isMultiField = value;
      }

      public void AssignTo(IFieldModel other)
      {
         // Any other IFieldModel implementation makes this cast throw InvalidCastException before
         // anything is copied.
         DmlFieldModel target = (DmlFieldModel)other;

         target.IsMultiField = IsMultiField;
         other.Name = Name;
         other.ColumnType = ColumnType;
         other.Filter = Filter;
         other.KeyType = KeyType;
         target.HasCheck = HasCheck;
         target.CheckState = CheckState;
      }

      /// <summary>
      /// Starts from a default instance and fills it through AssignTo, so the clone holds the same
      /// seven values that IsEqual compares.
      /// </summary>
      public IFieldModel Clone()
      {
         DmlFieldModel field = new DmlFieldModel();
         AssignTo(field);
         return field;
      }

      public bool IsEqual(IFieldModel other)
      {
         // Uses the same cast as AssignTo. The seven values compared are the seven AssignTo
         // copies, so a clone compares equal to its source.
         DmlFieldModel typedOther = (DmlFieldModel)other;
         return typedOther.IsMultiField == IsMultiField
                && other.Name == Name
                && other.ColumnType == ColumnType
                && other.Filter == Filter
                && other.KeyType == KeyType
                && other.HasCheck == HasCheck
                && typedOther.checkState == checkState;
      }
   }
}
