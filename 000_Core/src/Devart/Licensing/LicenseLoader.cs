namespace Devart.Licensing
{
  /// <summary>
  /// Reads trial key files. A trial key is sealed with the product's machine-bound cipher, which the
  /// tree does not hold, so no file can be opened: LoadFile finds no payload (null) and the trial
  /// check answers TrialExpired for an existing file.
  /// </summary>
  internal static class LicenseLoader
  {
    public static LicensePayload LoadFile(string fileName)
    {
      return null;
    }
  }
}
