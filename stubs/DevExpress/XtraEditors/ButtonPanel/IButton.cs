// Stand-in for DevExpress.XtraEditors.ButtonPanel's IButton and IButtonProperties: a header button of a group or panel and the
// settings it is drawn with (052 RepositoryManagerForm sets a group header button's ImageIndex). 071 FindReplaceControl imports
// the namespace.
namespace DevExpress.XtraEditors.ButtonPanel
{
  public interface IButtonProperties
  {
    int ImageIndex { get; set; }
  }

  public interface IButton
  {
    IButtonProperties Properties { get; }
  }
}
