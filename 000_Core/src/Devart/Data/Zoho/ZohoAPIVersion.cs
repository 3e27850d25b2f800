namespace Devart.Data.Zoho
{
  /// <summary>
  /// The version of the CRM API a connection speaks. The connection string builder writes it as
  /// its number ("API Version=2") and reads "1"/"2" back as v1/v2, so each value is its number.
  /// </summary>
  public enum ZohoAPIVersion
  {
    v1 = 1,
    v2 = 2
  }
}
