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

    /// <summary>A kind of box registered with settings of its own (EditorClassInfo) gets those.</summary>
    protected override RepositoryItem CreateRepositoryItem()
    {
      DevExpress.XtraEditors.Registrator.EditorClassInfo info = EditorClassInfo;
      if (info != null && info.PropertiesType != null)
        return (RepositoryItem)System.Activator.CreateInstance(info.PropertiesType);
      return new RepositoryItemRefreshableComboBoxWithActiveItem();
    }
  }
}
