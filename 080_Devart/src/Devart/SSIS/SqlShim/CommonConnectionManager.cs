/*
 * Base for Devart SSIS connection managers. A subclass passes in its connection-string builder and
 * fills the abstract hooks. This class routes the ConnectionString property, validation,
 * connection acquisition and XML persistence through those hooks. Acquiring a connection checks
 * the product license first, then restores the secrets into the builder, creates the connection
 * and opens it. Saved XML holds the connection string in one child node and the secrets in nodes
 * that the subclass writes, marked Sensitive.
 */
using Devart.Licensing;
using Devart.SSIS.Common;
using Microsoft.SqlServer.Dts.Runtime;
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Net;
using System.Xml;

namespace Devart.SSIS.SqlShim
{
	public abstract class CommonConnectionManager : ConnectionManagerBase, IDTSComponentPersist
	{
		private const string ConnectionStringNodeName = "ConnectionString";

		/// <summary>
		/// Loaded lazily from Helper and cached for later checks.
		/// </summary>
		private LicenseChecker license;

		protected DbConnectionStringBuilder builder;

		public CommonConnectionManager(DbConnectionStringBuilder builder)
		{
			if (builder == null)
				throw new ArgumentNullException("builder");
			this.builder = builder;
		}

		protected abstract string PersistElementName { get; }

		protected abstract IDbConnection CreateConnection(string connectionString);

		protected abstract string ValidateConnectionString(DbConnectionStringBuilder builder);

		protected abstract void UpdateConnectionString(string value);

		protected abstract string GetConnectionString();

		protected abstract void AddSecurityInfoToConnectionStringBuilder();

		protected abstract void LoadSecurityInfoFromXml(XmlElement root);

		protected abstract void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root);

		[RefreshProperties(RefreshProperties.All)]
		public override string ConnectionString
		{
			get => GetConnectionString();
			set => UpdateConnectionString(value);
		}

		internal abstract ComponentBase Helper { get; }

		/// <summary>
		/// A non-empty message from the subclass is fired as one error and fails validation. A null
		/// or empty message means success.
		/// </summary>
		public override DTSExecResult Validate(IDTSInfoEvents infoEvents)
		{
			var validationResult = ValidateConnectionString(builder);
			if (!string.IsNullOrEmpty(validationResult))
			{
				infoEvents.FireError(0, string.Empty, validationResult, string.Empty, 0);
				return DTSExecResult.Failure;
			}
			return DTSExecResult.Success;
		}

		/// <summary>
		/// A connection that fails to open is disposed before the exception is rethrown, so the
		/// caller gets either an open connection or the exception.
		/// </summary>
		public override object AcquireConnection(object txn)
		{
			EnsureProductActivated();
			AddSecurityInfoToConnectionStringBuilder();
			var connection = (IDbConnection)CreateConnection(builder.ConnectionString);
			try
			{
				connection.Open();
			}
			catch
			{
				connection.Dispose();
				throw;
			}
			return connection;
		}

        /// <summary>
        /// A null connection, or one that is already closed, is left as it is.
        /// </summary>
        public override void ReleaseConnection(object connection)
        {
            var conn = (IDbConnection)connection;
            if (conn != null && conn.State != ConnectionState.Closed)
                conn.Close();
        }

        internal string GetBuilderConnectionString() => builder.ConnectionString;

		protected void UpdateProperty(string propertyName, object value) => builder[propertyName] = value;

		protected object GetPropertyValue(string propertyName) => builder[propertyName];

		internal LicenseChecker GetProductLicense(bool refresh = false)
		{
			// Reloads when refresh is true or nothing is cached yet.
			if (license == null | refresh)
				license = LicenseChecker.Load(Helper);
			return license;
		}

		/// <summary>
		/// The Activated, Trial and Expired states let the caller go on. NotInstalled,
		/// TrialExpired, Incompatible and any other state throw InvalidOperationException with the
		/// product label from Helper.
		/// </summary>
		internal void EnsureProductActivated()
		{
			license = GetProductLicense(refresh: false);
			license.GetStatusMessage();
			switch (license.GetState())
			{
				case ProductState.NotInstalled:
					throw new System.InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} is not installed.", Helper.GetConnectionLabel()));
				case ProductState.TrialExpired:
					throw new System.InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} trial was expired.", Helper.GetConnectionLabel()));
				case ProductState.Incompatible:
					throw new System.InvalidOperationException(string.Format("Devart SSIS Data Flow Componentsfor {0} subscription was expired. You can use Devart SSIS versions released before {1}.", Helper.GetConnectionLabel(), license.GetExpirationDate().Value.Date.ToShortDateString()));
				default:
					throw new System.InvalidOperationException(string.Format("Unexpected state '{0}' of product 'Devart SSIS Data Flow Components for {1}'.", license.GetState(), Helper.GetConnectionLabel()));
				case ProductState.Activated:
				case ProductState.Trial:
				case ProductState.Expired:
					break;
			}
		}

		/// <summary>
		/// The root element must carry PersistElementName. The connection string is applied before
		/// the secrets because setting it goes through UpdateConnectionString.
		/// </summary>
		public void LoadFromXML(XmlElement root, IDTSInfoEvents infoEvents)
		{
			if (root.Name != PersistElementName)
				throw new Exception(Messages.Format("Persisted element is not of type {0}.", PersistElementName));
			XmlNode xmlNode = root.SelectSingleNode(ConnectionStringNodeName);
			if (xmlNode != null)
				ConnectionString = xmlNode.InnerText;
			LoadSecurityInfoFromXml(root);
		}

		/// <summary>
		/// Builds the root element and writes the ConnectionString getter's result into its child
		/// node. It then lets the subclass append the secret nodes, and only after that attaches
		/// the root to the document.
		/// </summary>
		public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
		{
			XmlElement xmlElement = doc.CreateElement(string.Empty, PersistElementName, string.Empty);
			XmlNode xmlNode = doc.CreateNode(XmlNodeType.Element, ConnectionStringNodeName, string.Empty);
			xmlNode.InnerText = ConnectionString;
			xmlElement.AppendChild(xmlNode);
			SaveSecurityInfoToXml(doc, xmlElement);
			doc.AppendChild(xmlElement);
		}

		/// <summary>
		/// Marks the node with Sensitive="1", which sets the secret text apart from the plain
		/// connection string.
		/// </summary>
		protected XmlNode CreateSecurityXmlNode(XmlDocument doc, string nodeName, string text)
		{
			var xmlAttribute = doc.CreateAttribute("Sensitive");
			xmlAttribute.Value = "1";
			var xmlNode = doc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
			xmlNode.Attributes.Append(xmlAttribute);
			xmlNode.InnerText = text;
			return xmlNode;
		}

		/// <summary>
		/// Adds TLS 1.2 to the protocols already enabled. Any exception is swallowed.
		/// </summary>
		protected void EnableTls12()
		{
			try
			{
				ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Replaces the process-wide protocol set with exactly TLS 1.0, 1.1 and 1.2, dropping any
		/// others. Exceptions are swallowed, so the caller's constructor still completes.
		/// </summary>
		protected void EnableTls11And12()
		{
			try
			{
				ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
			}
			catch
			{
			}
		}
	}
}
