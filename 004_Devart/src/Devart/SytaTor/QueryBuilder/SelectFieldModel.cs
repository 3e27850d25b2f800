/*
 * Models one column row inside a SELECT table shape. It holds the name, alias, output, sort,
 * grouping, aggregate and filter settings, plus two ports that let join links attach on either
 * side. Most setters go through BeginUpdate/EndUpdate with a ModelChange; MetaSelect does not.
 * IsEqual and AssignTo cover the same ten settings, and AssignTo writes only those that differ.
 * The explicit IFieldModel members forward to the typed versions.
 */
using System.Windows.Forms;
using Devart.Diagram;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
   public class SelectFieldModel : LinkableModelBase, IFieldModel
   {
      private string name;
      private string alias;
      private string columnType;
      private string filter;
      private string metaSelect;
      private string aggregate;
      private bool selected;
      private int outIndex;
      private int groupIndex;
      private int orderIndex;
      private KeyType keyType;
      private OrderType orderType;
      private bool grouped;

      public SelectFieldModel()
      {
         // A new field starts with the texts Alias and Name, no key and no sort.
         alias = "Alias";
         name = "Name";
         keyType = KeyType.None;
         orderType = OrderType.None;
         Size = new SizeD(100, 18, MeasurementUnits.PixelUnit);
         // Both InOut ports sit at mid-height, 9 pixels on the 18 pixel row. One is aligned to the
         // left edge and the other to the right.
         Port port = new Port(PortType.InOut, new PointD(Dimension.Empty, Size.Height / 2.0), AnchorStyles.Top | AnchorStyles.Bottom, PortAlignStyle.Left);
         Ports.Add(port);
         port = new Port(PortType.InOut, new PointD(Dimension.Empty, Size.Height / 2.0), AnchorStyles.Top | AnchorStyles.Bottom, PortAlignStyle.Right);
         Ports.Add(port);
      }

      [System.ComponentModel.DefaultValue("")]
      public string Alias
      {
         get => alias;
         set
         {
            BeginUpdate(new ModelChange("Alias", alias, value));
            alias = value;
            EndUpdate();
         }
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

      /// <summary>
      /// Every select field can be ticked, whereas DmlFieldModel has a settable HasCheck.
      /// </summary>
      public bool HasCheck => true;

      /// <summary>
      /// Marks the all-columns entry by comparing Name with the DbStringsRes.AllColumns text.
      /// IsAsterisk makes the same test on the backing field.
      /// </summary>
      public bool IsSpecial => (Name == DbStringsRes.AllColumns);

      [System.ComponentModel.DefaultValue(false)]
      public bool Selected
      {
         get => selected;
         set
         {
            // The change is recorded as InSelect, not Selected, so listeners keyed on the name
            // must use this string.
            BeginUpdate(new ModelChange("InSelect", selected, value));
            selected = value;
            EndUpdate();
         }
      }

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

      [System.ComponentModel.DefaultValue(OrderType.None)]
      public OrderType SortType
      {
         get => orderType;
         set
         {
            // Recorded under the name OrderType, with the old value read through the SortType
            // getter.
            BeginUpdate(new ModelChange("OrderType", SortType, value));
            orderType = value;
            EndUpdate();
         }
      }

      [System.ComponentModel.DefaultValue(false)]
      public bool Grouped
      {
         get => grouped;
         set
         {
            BeginUpdate(new ModelChange("Grouped", grouped, value));
            grouped = value;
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

      [System.ComponentModel.DefaultValue(0)]
      public int OutIndex
      {
         get => outIndex;
         set
         {
            BeginUpdate(new ModelChange("OutIndex", outIndex, value));
            outIndex = value;
            EndUpdate();
         }
      }

      [System.ComponentModel.DefaultValue(0)]
      public int GroupIndex
      {
         get => groupIndex;
         set
         {
            BeginUpdate(new ModelChange("GroupIndex", groupIndex, value));
            groupIndex = value;
            EndUpdate();
         }
      }

      [System.ComponentModel.DefaultValue(0)]
      public int OrderIndex
      {
         get => orderIndex;
         set
         {
            BeginUpdate(new ModelChange("OrderIndex", orderIndex, value));
            orderIndex = value;
            EndUpdate();
         }
      }

      [System.ComponentModel.DefaultValue("")]
      public string Aggregate
      {
         get => aggregate;
         set
         {
            BeginUpdate(new ModelChange("Aggregate", aggregate, value));
            aggregate = value;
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

      [System.ComponentModel.DefaultValue("")]
      public string MetaSelect
      {
         get => metaSelect;
         // A plain assignment, so changes to MetaSelect record no ModelChange.
         set => metaSelect = value;
      }

      public bool IsAsterisk => (name == DbStringsRes.AllColumns);

      /// <summary>
      /// Compares the ten settings that AssignTo copies and stops at the first difference. Name,
      /// KeyType and MetaSelect are not compared.
      /// </summary>
      public bool IsEqual(SelectFieldModel other)
      {
         if (Alias != other.Alias)
            return false;

         if (Selected != other.Selected)
            return false;

         if (SortType != other.SortType)
            return false;

         if (Grouped != other.Grouped)
            return false;

         if (ColumnType != other.ColumnType)
            return false;

         if (OutIndex != other.OutIndex)
            return false;

         if (GroupIndex != other.GroupIndex)
            return false;

         if (OrderIndex != other.OrderIndex)
            return false;

         if (Aggregate != other.Aggregate)
            return false;

         if (Filter != other.Filter)
            return false;

         return true;
      }

      public void AssignTo(SelectFieldModel target)
      {
         // Each value is written only when it differs, so copying onto an identical field records
         // no changes. A target that differs only in OrderIndex gets a single OrderIndex change.
         if (target.Alias != this.Alias)
            target.Alias = this.Alias;

         if (target.Selected != this.Selected)
            target.Selected = this.Selected;

         if (target.SortType != this.SortType)
            target.SortType = SortType;

         if (target.Grouped != this.Grouped)
            target.Grouped = Grouped;

         if (target.ColumnType != this.ColumnType)
            target.ColumnType = this.ColumnType;

         if (target.OutIndex != this.OutIndex)
            target.OutIndex = this.OutIndex;

         if (target.GroupIndex != this.GroupIndex)
            target.GroupIndex = GroupIndex;

         if (target.OrderIndex != this.OrderIndex)
            target.OrderIndex = this.OrderIndex;

         if (target.Aggregate != this.Aggregate)
            target.Aggregate = this.Aggregate;

         if (target.Filter != this.Filter)
            target.Filter = this.Filter;
      }

      public SelectFieldModel Clone()
      {
         // The new field keeps its constructor Name and KeyType and takes only the ten settings
         // from AssignTo.
         SelectFieldModel field = new SelectFieldModel();
         AssignTo(field);
         return field;
      }
      IFieldModel IFieldModel.Clone()
      {
         return Clone();
      }
      void IFieldModel.AssignTo(IFieldModel field)
      {
         // Casts the argument, so a field of another IFieldModel type throws InvalidCastException.
         AssignTo((SelectFieldModel)field);
      }
      bool IFieldModel.IsEqual(IFieldModel field)
      {
         // Uses an as cast, so a field of another IFieldModel type reaches IsEqual as null.
         SelectFieldModel other = field as SelectFieldModel;

         return IsEqual(other);
      }
   }
}
