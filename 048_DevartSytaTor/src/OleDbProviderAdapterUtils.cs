/*
 * Reads and builds OLE DB connection strings for database files. ExtractFileName and
 * ExtractPassword parse an existing string. GenerateConnectionString picks a provider by
 * enumerating the OLE DB providers on the machine, sets the file as data source, and adds a
 * database password when one is given. The choice depends on the extension: .accdb accepts only
 * the ACE provider, while other files prefer Jet 4.0 and fall back to ACE.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.IO;

using Devart.Shell;

namespace Devart.SytaTor
{
    public static class OleDbProviderAdapterUtils
    {
        public static string ExtractFileName(string connectionString)
        {
            OleDbConnectionStringBuilder scb = new OleDbConnectionStringBuilder(connectionString);
            return scb.DataSource;
        }

        public static string ExtractPassword(string connectionString)
        {
            OleDbConnectionStringBuilder scb = new OleDbConnectionStringBuilder(connectionString);

            // Returns an empty string when the password key is absent from the string.
            return scb.ShouldSerialize("Jet OLEDB:Database Password") ? scb["Jet OLEDB:Database Password"].ToString() : string.Empty;
        }

        public static string GenerateConnectionString(string fileName, string password)
        {
            // The extension match ignores case, so .ACCDB counts too. A file with no extension
            // takes the non-.accdb path.
            bool isAccess = System.StringComparer.OrdinalIgnoreCase.Compare(Path.GetExtension(fileName), @".accdb") == 0;

            string connString = GetConnectionString(isAccess);
            // Only shapes the error message. In a 32-bit process (pointer size 4) with a
            // non-.accdb file, both provider names are listed.
            bool needJet4OleDb = (IntPtr.Size == 4) && !isAccess;

            if (string.IsNullOrEmpty(connString))
            {
                throw new MessageException(
                    string.Format(CultureInfo.CurrentCulture, DataImportExportSR.CannotReadOleDbProviders,
                        needJet4OleDb ? @"Microsoft.Jet.OLEDB.4.0, Microsoft.ACE.OLEDB.12.0" : @"Microsoft.ACE.OLEDB.12.0"));
            }

            OleDbConnectionStringBuilder osb = new OleDbConnectionStringBuilder(connString);
            // The provider string already carries Persist Security Info and Mode=Read; only the
            // data source and password are added.
            osb.DataSource = fileName;
            if (!string.IsNullOrEmpty(password))
                osb[@"Jet OLEDB:Database Password"] = password;

            return osb.ToString();
        }

        private static string GetConnectionString(bool isAccess)
        {
            string connString = null; // for .accdb we can use only ACE OleDb provider
            string anotherConnString = null;

            OleDbDataReader providers = null;
            try
            {
                providers = OleDbEnumerator.GetRootEnumerator();
            }
            catch (Exception e)
            {
                throw new MessageException(
                    string.Format(CultureInfo.CurrentCulture, DataImportExportSR.CannotReadOleDbProviders, e.Message));
            }

            try
            {
                // Stops once Jet is found for a non-.accdb file, keeping the first ACE match as a
                // fallback. For .accdb, connString stays null, so every row is read and ACE is
                // returned if present.
                while (providers.Read())
                {
                    string providerName = providers.GetString(providers.GetOrdinal(@"SOURCES_NAME"));

                    if (!isAccess && string.IsNullOrEmpty(connString) &&
                        (0 == string.Compare(@"Microsoft.Jet.OLEDB.4.0", providerName, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        connString = string.Format(CultureInfo.InvariantCulture, @"Provider={0};Persist Security Info=True;Mode=Read", @"Microsoft.Jet.OLEDB.4.0");
                    }
                    else if (string.IsNullOrEmpty(anotherConnString) &&
                        (0 == string.Compare(@"Microsoft.ACE.OLEDB.12.0", providerName, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        anotherConnString = string.Format(CultureInfo.InvariantCulture, @"Provider={0};Persist Security Info=True;Mode=Read", @"Microsoft.ACE.OLEDB.12.0");
                    }

                    if (null != connString)
                        break;
                }
            }
            finally
            {
                // Closes the provider reader even when Read or GetString throws.
                if (!providers.IsClosed)
                    providers.Close();
            }

            // Null when neither provider is present, which GenerateConnectionString turns into a
            // MessageException.
            return connString ?? anotherConnString;
        }
    }
}
