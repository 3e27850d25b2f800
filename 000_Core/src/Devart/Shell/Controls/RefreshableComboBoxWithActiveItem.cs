using DevExpress.XtraEditors.Repository;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// A combo box with an active item whose list is filled by its settings (RepositoryItemRefreshableComboBoxWithActiveItem)
  /// each time it was cleared or asked to read anew (ForceRefresh), with a message shown while the list is read.
  /// </summary>
  public class RefreshableComboBoxWithActiveItem : ImageComboBoxWithActiveItem
  {
    public RefreshableComboBoxWithActiveItem(string waitMessage)
    {
      WaitMessage = waitMessage;
    }

    /// <summary>The text shown while the list is read.</summary>
    public string WaitMessage { get; set; }

    public new RepositoryItemRefreshableComboBoxWithActiveItem Properties
    {
      get { return (RepositoryItemRefreshableComboBoxWithActiveItem)base.Properties; }
    }

    protected override RepositoryItem CreateRepositoryItem()
    {
      return new RepositoryItemRefreshableComboBoxWithActiveItem();
    }
  }
}
