namespace Devart.Data.Magento
{
  /// <summary>Handles MagentoDataAdapter's row updated event.</summary>
  internal delegate void MagentoRowUpdatedEventHandler(object sender, MagentoRowUpdatedArgs e);
}
