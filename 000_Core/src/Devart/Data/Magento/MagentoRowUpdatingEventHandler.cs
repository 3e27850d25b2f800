namespace Devart.Data.Magento
{
  /// <summary>Handles MagentoDataAdapter's row updating event.</summary>
  internal delegate void MagentoRowUpdatingEventHandler(object sender, MagentoRowUpdatingArgs e);
}
