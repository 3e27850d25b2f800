// Stand-in for DevExpress.XtraEditors.Controls.LookUpColumnInfo: a column of a look-up editor's drop-down,
// named by the data field it shows.
namespace DevExpress.XtraEditors.Controls
{
  public class LookUpColumnInfo
  {
    public LookUpColumnInfo(string fieldName)
    {
      FieldName = fieldName;
    }

    public string FieldName { get; set; }
  }
}
