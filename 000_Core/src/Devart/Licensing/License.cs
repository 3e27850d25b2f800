using System;
using System.IO;
using System.Reflection;

namespace Devart.Licensing
{
  /// <summary>
  /// A signed licence key of the SSIS data flow components (a .lic file, or the base64 text the
  /// activation form takes). A key is accepted only when its signature verifies against the
  /// product's public key; the tree holds no such key, so no text or file ever yields a licence:
  /// FromBase64 and LoadFromFile answer null and the licence check stays in force.
  /// </summary>
  internal sealed class License
  {
    private readonly string licenseKey;

    private readonly string productName;

    private readonly string customerName;

    private readonly int revision;

    private readonly DateTime expiryDate;

    private readonly bool valid;

    private License(string licenseKey, string productName, string customerName, int revision, DateTime expiryDate, bool valid)
    {
      this.licenseKey = licenseKey;
      this.productName = productName;
      this.customerName = customerName;
      this.revision = revision;
      this.expiryDate = expiryDate;
      this.valid = valid;
    }

    /// <summary>
    /// Reads a licence file. The file's text is taken as the base64 key; see FromBase64.
    /// </summary>
    public static License LoadFromFile(string fileName, Assembly assembly)
    {
      if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
        return null;
      return FromBase64(File.ReadAllText(fileName).Trim(), assembly);
    }

    /// <summary>
    /// Decodes a base64 key and verifies its signature. No verification key is held, so nothing is
    /// accepted: the answer is always null.
    /// </summary>
    public static License FromBase64(string text, Assembly assembly)
    {
      return null;
    }

    /// <summary>
    /// Whether the key is signed for the given product id. Never true: no verification key is held.
    /// </summary>
    public bool VerifySignature(string productId)
    {
      return false;
    }

    public void SaveToFile(string fileName)
    {
      File.WriteAllText(fileName, licenseKey ?? string.Empty);
    }

    /// <summary>
    /// Whole days until the subscription ends; 0 or less once it has ended.
    /// </summary>
    public int GetDaysRemaining()
    {
      return (int)(expiryDate.Date - DateTime.UtcNow.Date).TotalDays;
    }

    public DateTime GetExpiryDate()
    {
      return expiryDate;
    }

    /// <summary>
    /// Whether the key fits this version of the product (an ended key of a fitting version leaves
    /// the product Expired rather than Incompatible).
    /// </summary>
    public bool IsValid()
    {
      return valid;
    }

    public string GetLicenseKey()
    {
      return licenseKey;
    }

    public string GetProductName()
    {
      return productName;
    }

    public string GetCustomerName()
    {
      return customerName;
    }

    public int GetRevision()
    {
      return revision;
    }
  }
}
