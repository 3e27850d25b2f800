/*
 * Reads one certificate, selected by name, from sys.certificates together with its owning database
 * principal. It copies the row's dialog flag, subject and validity dates into a
 * SqlCertificateModel, and the base Read then finishes the model.
 */
using System.Data;
using System.Globalization;
using System.Runtime.CompilerServices;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace CertificateQueries
{
	internal class CertificateReader: QJdxG2AoMmcSGE3ybLT.NamedObjectQuery
	{
		private string certificate;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CertificateReader(string certificate)
			: base("Certificate")
		{
			this.certificate = certificate;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetQuery(string filter)
		{
			// The owner comes through a LEFT JOIN, so a certificate with no matching principal
			// still returns a row.
			return string.Format(@"
SELECT
  c.name,
  p.name AS owner,
  c.is_active_for_begin_dialog,
  c.start_date,
  c.expiry_date,
  c.subject
FROM sys.certificates AS c WITH(NOLOCK)
LEFT JOIN sys.database_principals AS p WITH(NOLOCK)
  ON p.principal_id = c.principal_id
WHERE c.name = N{0}
ORDER BY c.name", Context.NameConverter.ValidateString(this.certificate));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Read(IDataReader reader)
		{
			SqlCertificateModel model = new SqlCertificateModel(new ObjectModelName(Context.NameConverter), this.CreateModelEnvironment());
			model.IsBeginDialog = reader.GetBoolean(reader.GetOrdinal("is_active_for_begin_dialog"));
			model.Subject = reader.GetString(reader.GetOrdinal("subject"));
			// Dates are stored as strings formatted with the invariant culture, so the text does
			// not change with the machine's regional settings.
			model.StartDate = reader.GetDateTime(reader.GetOrdinal("start_date")).ToString(CultureInfo.InvariantCulture);
			model.ExpiryDate = reader.GetDateTime(reader.GetOrdinal("expiry_date")).ToString(CultureInfo.InvariantCulture);

			base.Read(model, reader);
		}
	}
}
