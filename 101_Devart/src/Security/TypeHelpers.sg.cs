/*
 * Plain holder that pairs an extension's Oid and critical flag with its value bytes, stored by
 * reference.
 */
namespace Devart.Security
{
  internal class CertificateExtension
  {
    public string Oid;
    public bool IsCritical;
    public byte[] Value;

    public CertificateExtension(string Oid, bool IsCritical, byte[] Value)
    {
      this.Oid = Oid;
      this.IsCritical = IsCritical;
      this.Value = Value;
    }
  }
}
