/*
 * Answers property queries for SQL Server Compact connections with fixed values, and stores a
 * server version string that is set through SetProperty. The numeric version is parsed from that
 * string on demand and cached. The cache is cleared each time the version is set, so the order is
 * SetProperty("ServerVersion"), then ServerVersionNumber.
 */
namespace Devart.SytaTor.SqlServer
{
	using System;
	using System.Data.Sql;
    using System.Windows.Forms;
    using Devart.Shell;
    using Devart.Shell.Options;
    using Devart.Common;
    using Devart.SytaTor;
    using Devart.SytaTor.Data;
    using Devart.SytaTor.DbObjects;
	using Microsoft.Win32;
	
	
	
	/// <summary>
	/// This class represents information about the server.
	/// </summary>
	internal class SqlServerCeInformation : Devart.SytaTor.IServerInformation, IPropertyProvider
	{
		private const string DefaultSchemaName = "dbo";

        private IDataConnectionSupport connectionSupport;
        private string serverVersion;
        private int serverVersionNumber;

        public SqlServerCeInformation(IDataConnectionSupport connectionSupport)
        {
            this.connectionSupport = connectionSupport;
        }
        
		public string ServerVersion   
        {
            get { return this.serverVersion; }
        }

        public int ServerVersionNumber
        {
            get
            {
                // A cached 0 means "not parsed yet". If the parse itself returns 0, the string is
                // parsed again on every read.
                if (this.serverVersionNumber == 0)
                    this.serverVersionNumber = this.GetServerVersionNumber(this.ServerVersion);

                return this.serverVersionNumber;
            }
        }

		public Guid Provider
        {
            get { throw new NotImplementedException(); }
        }

		public void Refresh(IDbConnectionExtension connection)
		{
		}
		
		public object GetProperty(string propertyName, params object[] args)
		{
			return GetProperty(propertyName);
		}

        public int GetServerVersionNumber(string serverVersion)
        {
            // Parsing is delegated to a new SqlServerInformation, so both information classes turn
            // version strings into numbers the same way.
            SqlServerInformation sqlServerInformation = new SqlServerInformation();
            return sqlServerInformation.GetServerVersionNumber(serverVersion);
        }


        /// <summary>
        /// Only the four names listed in IsPropertySupported have values, and the two lists must be
        /// kept in step. Any other name throws ArgumentException.
        /// </summary>
        public object GetProperty(string propertyName)
		{
			switch (propertyName)
			{
				case "IsSqlCe":
				case "AnsiQuotes":
					return true;

				case "IsSqlAzure":
					return false;

				case "DefaultSchema":
					return DefaultSchemaName;
			}
			throw new ArgumentException("Property name not found.");
		}

		public bool IsPropertySupported(string propertyName)
		{
            if (propertyName == "IsSqlCe" ||
                propertyName == "IsSqlAzure" ||
                propertyName == "AnsiQuotes" ||
                propertyName == "DefaultSchema")
            {
                return true;
            }

			return false;
		}

		public void SetProperty(string propertyName, object value)
		{
			// "ServerVersion" is the only writable property. Setting it clears the cached number
			// so the next read parses the new string.
			if (propertyName == "ServerVersion")
			{
				serverVersion = (string)value;
				serverVersionNumber = 0;
				return;
			}
			throw new NotImplementedException();
		}
	}
}
