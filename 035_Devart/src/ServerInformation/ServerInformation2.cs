/*
 * Answers server questions for one connection: the version string comes from the connection
 * support and is parsed once into a number, and a fixed set of named properties is returned with
 * constant values.
 */
using System;
using Devart.SytaTor;
using Devart.Shell;

namespace ServerInformation
{
	internal class ServerInformation2 : IServerInformation, IPropertyProvider
	{
		private IDataConnectionSupport connectionSupport;
		private int versionNumber;

		public ServerInformation2(IDataConnectionSupport connectionSupport)
		{
			this.connectionSupport = connectionSupport;
		}

		public String ServerVersion
		{
			get { return connectionSupport.ServerVersion; }
		}

		public int ServerVersionNumber 
		{ 
			get
			{
				// 0 means the version has not been parsed yet, so a parse that returns 0 is
				// repeated on every read.
				if (versionNumber == 0) versionNumber = ServerInfoSources.ServerInformation2.ParseServerVersion(ServerVersion);
				return versionNumber;
			}
		}

		public Guid Provider
		{
			get { throw new NotImplementedException(); }
		}

		public void Refresh(Devart.SytaTor.Data.IDbConnectionExtension connection) { }


		/// <summary>
		/// The arguments are ignored.
		/// </summary>
		public object GetProperty(string name, params object[] args)
		{
			return GetProperty(name);
		}

		public object GetProperty(string name)
		{
			switch (name)
			{
				case "IsSqlCe":
				case "AnsiQuotes":
					return true;
				case "IsSqlAzure":
					return false;
				case "DefaultSchema":
					return "dbo";
			}
			// Any other name throws, and IsPropertySupported accepts exactly the four names
			// answered above, so callers can check a name first.
			throw new ArgumentException("Property name not found.");
		}


		public bool IsPropertySupported(string name)
		{
			switch (name)
			{
				case "IsSqlCe":
				case "IsSqlAzure":
				case "AnsiQuotes":
				case "DefaultSchema":
					return true;
			}
			return false;
		}

		public void SetProperty(string name, object value)
		{
			throw new NotImplementedException();
		}
	}
}
