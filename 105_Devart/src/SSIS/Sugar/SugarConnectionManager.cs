/*
 * Provides the SSIS connection manager for Sugar. Server, user and password properties read and
 * write through a SugarConnectionStringBuilder held by the base class. Validation checks those
 * three values, and AcquireConnection gets a SugarConnection2. The password is kept apart from the
 * connection string: it is restored when a new string omits it, and it is saved as its own
 * sensitive XML node, which LoadFromXML applies after the connection string.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Xml;
using System.Data.Common;
using Microsoft.SqlServer.Dts.Runtime;
using Devart.SSIS.SqlShim;
using Devart.Data.Sugar;
using Devart.SSIS.Attributes;
using Devart.SSIS.Sugar;
using Devart.SSIS.Common;

namespace Devart.SSIS.Sugar
{
	/// <summary>
	/// The attribute registers the connection type, names and icon that SSIS shows, and points to
	/// the UI type that edits this manager.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DtsConnection(
		ConnectionType = SugarConnectionManager.ConnectionType, DisplayName = SugarConnectionManager.DisplayName, Description = SugarConnectionManager.Description,
		IconResource = "Devart.SSIS.Sugar.Images.ConnectionManager.ico",
		UITypeName = "Devart.SSIS.Sugar.Design.SugarConnectionManagerUI, Devart.SSIS.Sugar.100, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701",
		LocalizationType = typeof(SugarConnectionManager), ConnectionContact = "Devart"
		)]
	public class SugarConnectionManager : Devart.SSIS.SqlShim.CommonConnectionManager
	{
		#region PersistFields

		internal const string ManagerName = "SugarConnectionManager";
		internal const string ConnectionType = "QuadeNiaugar";
		internal const string DisplayName = "Devart Sugar Connection Manager";
		internal const string Description = "Devart Connection Manager for Sugar connections";
		internal const string IconResourceName = "Devart.SSIS.Sugar.Images.ConnectionManager.ico";

		internal const string PasswordKey = "Password";

		#endregion

		/// <summary>
		/// The base receives a SugarConnectionStringBuilder, which is what lets
		/// ConnectionStringBuilder cast it safely later.
		/// </summary>
		public SugarConnectionManager()
			: base(new SugarConnectionStringBuilder())
		{
		}

		#region Properties

		[Category("Login"), DisplayName("Server"), ResDescription("SugarConnectionString_Server"), RefreshProperties(RefreshProperties.All)]
		public string Server
		{
			// These properties go through the builder's indexer by keyword, so they reflect
			// whatever the last parsed connection string set.
			get { return (string)GetPropertyValue("Server"); }
			set { UpdateProperty("Server", value); }
		}

		[Category("Login"), DisplayName("User Id"), ResDescription("SugarConnectionString_User"), RefreshProperties(RefreshProperties.All)]
		public string UserId
		{
			get { return (string)GetPropertyValue("User Id"); }
			set { UpdateProperty("User Id", value); }
		}

		[Category("Login"), DisplayName("Password"), ResDescription("DbConnection_Password"), PasswordPropertyText(true), RefreshProperties(RefreshProperties.All)]
		public string Password
		{
			get { return (string)GetPropertyValue(PasswordKey); }
			set { UpdateProperty(PasswordKey, value); }
		}

		protected override string PersistElementName
		{
			get { return ManagerName; }
		}

		#endregion

		#region Abstract overrides

		/// <summary>
		/// Checks this manager's own properties rather than the builder argument. They are checked
		/// in order Server, user, password, and only the first missing one is reported.
		/// </summary>
		protected override string ValidateConnectionString(DbConnectionStringBuilder builder)
		{
			if (string.IsNullOrEmpty(Server))
				return "No Server URL (Host) specified.";
			if (string.IsNullOrEmpty(UserId))
				return "No user name specified.";
			if (string.IsNullOrEmpty(Password))
				return "No login password specified.";

			return null;
		}

		protected override IDbConnection CreateConnection(string connectionString)
		{
			return new SugarConnection2(connectionString);
		}

		protected override void UpdateConnectionString(string value)
		{
			// The password is captured before the new string is parsed. If the new string has no
			// password, the old one is put back. For example, a stored password "p" survives
			// "Server=x;User Id=u" but is replaced by "Server=x;Password=q".
			var password = Password;
			this.ConnectionStringBuilder.ConnectionString = value;
			if (ConnectionStringBuilder.Password == string.Empty)
				Password = password;
		}

		protected override string GetConnectionString()
		{
			// Works on a copy parsed from the current string, so applying the connection options
			// never changes the stored builder.
			var builder = new SugarConnectionStringBuilder(ConnectionStringBuilder.ConnectionString);
			Helper.ApplyConnectionOptions(builder, false);

			return builder.ConnectionString;
		}

		protected override void AddSecurityInfoToConnectionStringBuilder()
		{
			// The password is filled in only when the builder's own field is empty, and a value
			// already present is kept.
			if (ConnectionStringBuilder.Password == string.Empty)
				ConnectionStringBuilder.Password = Password;
		}

		protected override void LoadSecurityInfoFromXml(XmlElement root)
		{
			XmlNode node = root.SelectSingleNode(PasswordKey);
			if (node != null)
				Password = node.InnerText;
		}

		protected override void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root)
		{
			XmlNode node = null;

			// An empty or null password writes no node. Loading then leaves the password from the
			// connection string in place.
			if (!string.IsNullOrEmpty(Password))
			{
				node = CreateSecurityXmlNode(doc, PasswordKey, Password);
				root.AppendChild(node);
			}
		}

		#endregion

		internal SugarConnectionStringBuilder ConnectionStringBuilder
		{
			// Typed view of the shared base builder. It cannot fail, because the constructor
			// always supplies this type.
			get { return (SugarConnectionStringBuilder)builder; }
		}
		internal override ComponentBase Helper
		{
			get { return SugarComponentInfo.Instance; }
		}
	}
}
