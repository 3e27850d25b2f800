// Stand-in for the legacy filter control's columns: the fields a filter can name (by their full names), with the
// operation and operand a new clause on a column starts with; and the columns of a data source as its properties tell.
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.Data.Access;
using DevExpress.Data.Filtering;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.LegacyFiltering
{
  public class FilterColumnCollection : List<FilterColumn>
  {
    public FilterColumn this[string fullName]
    {
      get { return Find(c => c.FullName == fullName); }
    }

    public FilterColumn this[OperandProperty property]
    {
      get { return ReferenceEquals(property, null) ? null : this[property.PropertyName]; }
    }

    public string GetDisplayPropertyName(OperandProperty property)
    {
      FilterColumn column = this[property];
      return column != null ? column.ColumnCaption : property.PropertyName;
    }

    /// <summary>A text column starts with Like, any other with Equal.</summary>
    public virtual ClauseType GetDefaultOperation(OperandProperty operandProperty)
    {
      FilterColumn column = this[operandProperty];
      return column != null && column.ClauseClass == FilterColumnClauseClass.String ? ClauseType.Like : ClauseType.Equal;
    }

    public virtual OperandProperty CreateDefaultProperty(FilterColumn column)
    {
      return new OperandProperty(column.FullName);
    }
  }

  /// <summary>The columns of a data source, one a property of its rows.</summary>
  public class DataColumnInfoFilterColumnCollection : FilterColumnCollection
  {
    public DataColumnInfoFilterColumnCollection(object dataSource)
    {
      DataSource = dataSource;
      foreach (DataColumnInfo info in DataColumnInfo.GetColumns(dataSource))
        Add(new DataColumnInfoFilterColumn(info));
    }

    public object DataSource { get; private set; }
  }

  public class DataColumnInfoFilterColumn : FilterColumn
  {
    private readonly DataColumnInfo info;
    private string caption;
    private RepositoryItem editor;
    private Image image;

    public DataColumnInfoFilterColumn(DataColumnInfo info)
    {
      this.info = info;
      caption = info.Caption;
    }

    public override string ColumnCaption { get { return caption; } }

    public override string FieldName { get { return info.Name; } }

    public override Type ColumnType { get { return info.Type; } }

    public override FilterColumnClauseClass ClauseClass
    {
      get
      {
        Type type = Nullable.GetUnderlyingType(info.Type) ?? info.Type;
        if (type == typeof(string))
          return FilterColumnClauseClass.String;
        if (type == typeof(DateTime))
          return FilterColumnClauseClass.DateTime;
        if (type == typeof(byte[]) || type == typeof(Image))
          return FilterColumnClauseClass.Blob;
        return FilterColumnClauseClass.Generic;
      }
    }

    public override RepositoryItem ColumnEditor { get { return editor; } }

    public override Image Image { get { return image; } }

    public override void SetColumnEditor(RepositoryItem item) { editor = item; }

    public override void SetColumnCaption(string caption) { this.caption = caption; }

    public override void SetImage(Image image) { this.image = image; }
  }
}
