/*
 * Reads and builds OLE DB connection strings for Access-style database files. The extract methods
 * parse a string with OleDbConnectionStringBuilder and pull out the data source or the database
 * password. GenerateConnectionString picks a provider by enumerating the OLE DB providers
 * installed on the machine, fills a template with that provider and the access mode, then sets the
 * file and the optional password.
 */
using Devart.Shell;
using System.Globalization;
using System.Data.OleDb;
using System;
using System.IO;

namespace Devart.SytaTor
{
    public static class OleDbProviderAdapterUtils
    {
        private const string PasswordAttribute = "Jet OLEDB:Database Password";
        private const string JetProvider = "Microsoft.Jet.OLEDB.4.0";
        private const string AceProvider = "Microsoft.ACE.OLEDB.12.0";

        public static string ExtractFileName(string connectionString)
        {
            OleDbConnectionStringBuilder connectionStringBuilder = new OleDbConnectionStringBuilder(connectionString);
            return connectionStringBuilder.DataSource;
        }

        public static string ExtractPassword(string connectionString)
        {
            OleDbConnectionStringBuilder connectionStringBuilder = new OleDbConnectionStringBuilder(connectionString);
            // ShouldSerialize is true only when the key was present in the parsed string, so a
            // missing password yields an empty string rather than an exception.
            if (connectionStringBuilder.ShouldSerialize(PasswordAttribute))
            {
              return connectionStringBuilder[PasswordAttribute].ToString();
            }
            return string.Empty;
        }

        public static string GenerateConnectionString(string fileName, string password, string mode = "Read")
        {
            // The extension test ignores case, so 'DB.ACCDB' counts; for such files the code
            // considers only AceProvider, while any other extension prefers JetProvider.
            bool isAccdb = StringComparer.OrdinalIgnoreCase.Compare(Path.GetExtension(fileName), ".accdb") == 0;
            string template = GetTemplateConnectionString(isAccdb, mode);
            if (string.IsNullOrEmpty(template))
            {
                throw new MessageException(DataExportImportSR.CannotReadOleDbProviders);
            }

            OleDbConnectionStringBuilder connectionStringBuilder = new OleDbConnectionStringBuilder(template);
            connectionStringBuilder.DataSource = fileName;
            // A null or empty password leaves the password key out entirely.
            if (!string.IsNullOrEmpty(password))
            {
                connectionStringBuilder[PasswordAttribute] = password;
            }
            return connectionStringBuilder.ToString();
        }

        private static string GetTemplateConnectionString(bool isAccdb, string mode)
        {
            const string template = "Provider={0};Persist Security Info=True;Mode={1}";
            string jetOldeDB = null;
            string aceOldeDB = null;

            OleDbDataReader reader;
            try
            {
                // A failure to enumerate is wrapped in a MessageException with the same message as
                // the no-provider case.
                reader = OleDbEnumerator.GetRootEnumerator();
            }
            catch (Exception ex)
            {
                throw new MessageException(DataExportImportSR.CannotReadOleDbProviders, ex);
            }
            try
            {
                while (reader.Read())
                {
                    string source = reader.GetString(reader.GetOrdinal("SOURCES_NAME"));
                    // For a file that is not .accdb, the first Jet match ends the scan, since Jet
                    // wins over ACE in the final choice anyway.
                    if (!isAccdb
                        && string.IsNullOrEmpty(jetOldeDB)
                        && string.Compare(JetProvider, source, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        jetOldeDB = string.Format(CultureInfo.InvariantCulture, template, JetProvider, mode);
                        break;
                    }

                    if (string.IsNullOrEmpty(aceOldeDB)
                        && string.Compare(AceProvider, source, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        aceOldeDB = string.Format(CultureInfo.InvariantCulture, template, AceProvider, mode);
                    }
                }
            }
            finally
            {
                if (!reader.IsClosed)
                {
                    reader.Close();
                }
            }
            // Example: an .mdb file gets Jet when both providers are installed and ACE when only
            // ACE is installed. An .accdb file gets ACE or null, and null makes
            // GenerateConnectionString throw.
            return jetOldeDB ?? aceOldeDB;
        }
    }
}
