// Stand-in for DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit: the settings of a drop-down list
// editor that shows DisplayMember of the rows of DataSource and keeps their ValueMember as its value.
using System.Collections.Generic;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
  public class RepositoryItemLookUpEdit : RepositoryItemPopupBase
  {
    private readonly List<LookUpColumnInfo> columns = new List<LookUpColumnInfo>();
    private object dataSource;
    private int dropDownRows = 7;

    public object DataSource
    {
      get { return dataSource; }
      set
      {
        dataSource = value;
        OnPropertiesChanged();
      }
    }

    public string ValueMember { get; set; }

    public string DisplayMember { get; set; }

    public bool ShowHeader { get; set; }

    public bool ShowFooter { get; set; }

    public int DropDownRows
    {
      get { return dropDownRows; }
      set { dropDownRows = value; }
    }

    public List<LookUpColumnInfo> Columns
    {
      get { return columns; }
    }
  }
}
