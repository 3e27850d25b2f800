namespace Devart.Data.Magento
{
  /// <summary>
  /// The store service's API that a connection speaks (the connection string's Service Version): Ver1 is the
  /// SOAP API that MagentoConnection2 signs in to with a user and API key, Ver2 the REST API of
  /// Devart.Data.Magento2.MagentoConnection, signed in with a user and password.
  /// </summary>
  internal enum MagentoServiceVersion
  {
    Ver1,
    Ver2
  }
}
