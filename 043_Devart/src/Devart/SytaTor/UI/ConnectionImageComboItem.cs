/*
 * Builds combo-box items for connections. Each item shows a name and a category image and stores
 * the IDataConnectionSupport as its value, which the ConnectionSupport property casts back.
 */
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Controls;
using DevExpress.XtraEditors.Controls;

namespace Devart.SytaTor.Ui
{
  public class ConnectionImageComboItem : ImageComboBoxItem
  {
    public ConnectionImageComboItem(IDataConnectionSupport connectionSupport)
      : base(ConnectionNameUtils.GetDisplayName(connectionSupport), (object) connectionSupport, CategoryHelper.GetConnectionCategoryImageIndex(connectionSupport))
    {
    }

    /// <summary>
    /// Shows the connection's own Name rather than the display name computed from its connection
    /// support.
    /// </summary>
    public ConnectionImageComboItem(IDataConnection dataConnection)
      : base(dataConnection.Name, (object) dataConnection.ConnectionSupport, CategoryHelper.GetConnectionCategoryImageIndex(dataConnection.ConnectionSupport))
    {
    }

    public IDataConnectionSupport ConnectionSupport => (IDataConnectionSupport) this.Value;
  }
}
