/*
 * Loads certificate metadata for the current database from sys.certificates, joined with the
 * owning principal, and turns each result row into a SqlCertificateModel. GetQuery returns fixed
 * SQL that ignores the filter argument. Read is then called once per row, fills the
 * certificate-specific properties and passes the model, together with the reader, to the base
 * Read.
 */
using System.Data;
using System.Globalization;
using System.Runtime.CompilerServices;
using Devart.SytaTor.DbObjectModels.SqlServer;
using AuthorizableQueries;

namespace Certificates
{
  internal class CertificateLoader : AuthorizableQueryBase
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public CertificateLoader()
      : base("Certificate")
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetQuery(string filter)
    {
      // The LEFT JOIN keeps a certificate whose principal id matches no database principal, in
      // which case owner is NULL. Rows come back sorted by certificate name.
      return "\r\nSELECT\r\n  c.name,\r\n  p.name AS owner,\r\n  c.is_active_for_begin_dialog,\r\n  c.start_date,\r\n  c.expiry_date,\r\n  c.subject,\r\n  c.issuer_name,\r\n  c.pvt_key_encryption_type,\r\n  c.cert_serial_number,\r\n  c.thumbprint\r\nFROM sys.certificates AS c WITH(NOLOCK)\r\nLEFT JOIN sys.database_principals AS p WITH(NOLOCK)\r\n  ON p.principal_id = c.principal_id\r\nORDER BY c.name";
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Read(IDataReader reader)
    {
      SqlCertificateModel model = new SqlCertificateModel(new Devart.SytaTor.DbObjectModels.ObjectModelName(Context.NameConverter), CreateDatabaseObjectModelConnectionInfo());
      model.IsBeginDialog = reader.GetBoolean(reader.GetOrdinal("is_active_for_begin_dialog"));
      model.Subject = reader.GetString(reader.GetOrdinal("subject"));
      // Dates are converted to text with the invariant culture, so the stored string does not
      // depend on the machine's regional settings.
      model.StartDate = reader.GetDateTime(reader.GetOrdinal("start_date")).ToString(CultureInfo.InvariantCulture);
      model.ExpiryDate = reader.GetDateTime(reader.GetOrdinal("expiry_date")).ToString(CultureInfo.InvariantCulture);
      model.IssuerName = reader.GetString(reader.GetOrdinal("issuer_name"));
      model.KeyEncryptionType = reader.GetString(reader.GetOrdinal("pvt_key_encryption_type"));
      model.SerialNumber = reader.GetString(reader.GetOrdinal("cert_serial_number"));
      object value = reader.GetValue(reader.GetOrdinal("thumbprint"));
      // The thumbprint comes back as bytes, and BitConverter renders them as hyphen-separated hex
      // pairs, so bytes 0x1A, 0x2B become "1A-2B".
      model.ThumbPrint = System.BitConverter.ToString((byte[]) value);
      // The name and owner columns are not read here; the base Read receives the same reader along
      // with the model.
      base.Read(model, reader);
    }
  }
}
