namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>How the signing key or certificate of a signature is opened.</summary>
  public enum CryptoSpec
  {
    None,
    PasswordSpecified,
    Regenerate,
    Password = PasswordSpecified,
    NoSpecification = None
  }
}
