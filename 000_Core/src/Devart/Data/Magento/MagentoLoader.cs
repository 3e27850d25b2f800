namespace Devart.Data.Magento
{
  /// <summary>
  /// The Magento provider's loader, which 090's MagentoDestination makes and no file holds: 080's TableLoader
  /// on the Magento connection, so each row is inserted, updated or deleted through the provider's own commands.
  /// </summary>
  internal sealed class MagentoLoader : TableLoader
  {
    public MagentoLoader(string tableName, MagentoConnection connection)
      : base(tableName, connection)
    {
    }
  }
}
