using DevExpress.XtraEditors.Repository;

namespace Devart.SytaTor.TestSupport.SqlServer.UI.Views
{
  /// <summary>
  /// The in-place editor of an object's name in a tree (the test manager renames a test class with it).
  /// </summary>
  public class NameEditRepositoryItem : RepositoryItemTextEdit
  {
  }
}
