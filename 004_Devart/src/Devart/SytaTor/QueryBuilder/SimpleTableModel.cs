/*
 * Diagram model of a query builder table: a linkable, collapsible box with a left port, a right
 * port and one FieldsModel child that holds its fields. Most property setters wrap the assignment
 * in BeginUpdate and EndUpdate, passing a ModelChange built from the old and new values. Field
 * lookups walk the children of FieldsModel by name.
 */
using System; 
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Devart.Diagram;
 
namespace Devart.SytaTor.QueryBuilder
{
	public class SimpleTableModel : LinkableModelBase, ICollapsableModel
	{
		private string hint;
		private bool isCollapsed;
		private Dimension fixedHeight = new Dimension(35, MeasurementUnits.PixelUnit);
		private string tableName;
		private string displayText;
		private TableSourceType tableType = TableSourceType.Table;
		private bool isSynonym;
		private string source;

		protected internal SimpleTableModel()
		{
			// The field initializer has already set fixedHeight to 35 px, so both ports sit 17.5
			// px down, one on the left edge and one on the right.
			Ports.Add(new Port(PortType.Terminal, new PointD(Dimension.Empty, fixedHeight / 2d), AnchorStyles.Top, PortAlignStyle.Left));
			Ports.Add(new Port(PortType.Terminal, new PointD(Dimension.Empty, fixedHeight / 2d), AnchorStyles.Top, PortAlignStyle.Right));
			MinSize = new SizeD(120, 90, MeasurementUnits.PixelUnit);
			MaxSize = new SizeD(300, 0, MeasurementUnits.PixelUnit);
			Size = new SizeD(150, 150, MeasurementUnits.PixelUnit);
		}

		/// <summary>
		/// Only this constructor adds the FieldsModel child. After the parameterless constructor
		/// alone, reading FieldsModel throws because Single finds no child.
		/// </summary>
		public SimpleTableModel(bool init) : this()
		{
			if (!init)
			{
				throw new InvalidOperationException(
					"Only true value can be accepted in this ctor. Initializing the children's collection is mandatory.");
			}
			AddChild(new FieldsModel());
		}

		[DefaultValue(TableSourceType.Table)]
		public TableSourceType TableType
		{
			get { return tableType; }
			set
			{
				BeginUpdate(new ModelChange("TableType", tableType, value));
				tableType = value;
				EndUpdate();
			}
		}
		[DefaultValue(false)]
        public bool IsSynonym
        {
            get
            {
                return isSynonym;
            }
            set
            {
                isSynonym = value;
            }
        }

		[DefaultValue("")]
		public string Hint
		{
			get { return hint; }
			set
			{
				BeginUpdate(new ModelChange("Hint", hint, value));
				hint = value;
				EndUpdate();
			}
		}

		[Browsable(false)]
		public virtual string Identifier
		{
			get { return TableName; }
			set { TableName = value; }
		}

		public string TableName
		{
			get { return tableName; }
			set
			{
				BeginUpdate(new ModelChange("TableName", tableName, value));
				tableName = value;
				EndUpdate();
			}
		}

		public FieldsModel FieldsModel
		{
			// Single throws if there is no FieldsModel child or if there is more than one.
			get { return Children.OfType<FieldsModel>().Single(); }
		}

		public string Source
		{
			get { return source; }
			set { source = value; }
		}

		public string DisplayText
		{
			get { return displayText; }
			set
			{
				BeginUpdate(new ModelChange("DisplayText", displayText, value));
				displayText = value;
				EndUpdate();
			}
		}

		public bool IsValid
		{
			// A table is valid only if it has at least one field child and a non-empty table name.
			get { return FieldsModel.Children.Count != 0 && !String.IsNullOrEmpty(TableName);}
		}

		public int IndexOfFieldByName(string fieldName)
		{
			// The index counts every child, including children that are not IFieldModel, which are
			// skipped. The first match wins, and -1 means no match.
			for (var i = 0; i < FieldsModel.Children.Count; i++)
			{
				var field = FieldsModel.Children[i] as IFieldModel;
				if (field != null && field.Name == fieldName)
				{
					return i;
				}
			}
			return -1;
		}

		public IFieldModel FindFieldByName(string fieldName)
		{
			// foreach casts each child to IFieldModel, so any other child type throws here.
			// Returns the first match, or null if none matches.
			foreach (IFieldModel item in FieldsModel.Children)
			{
				if (item.Name == fieldName)
				{
					return item;
				}
			}
			return null;
		}

		[DefaultValue(false)]
		public bool IsCollapsed
		{
			get { return isCollapsed; }
			set
			{
				// Collapse and height changes are marked with ModelChangeMode.Design, unlike the
				// other properties.
				BeginUpdate(new ModelChange("IsCollapsed", isCollapsed, value, ModelChangeMode.Design));
				isCollapsed = value;
				EndUpdate();
			}
		}

		public Dimension FixedHeight
		{
			get { return fixedHeight; }
			set
			{
				BeginUpdate(new ModelChange("FixedHeight", fixedHeight, value, ModelChangeMode.Design));
				fixedHeight = value;
				EndUpdate();
			}
		}
	}
}
