/*
 * Base for the SSIS connection managers, holding one connection string builder that subclasses
 * fill and read. AcquireConnection checks the license, lets the subclass add credentials to the
 * builder, then creates and opens a connection from the builder's string; ReleaseConnection only
 * closes it. LoadFromXML and SaveToXML persist the connection string plus subclass-written
 * security nodes. The license evaluation is cached until a refresh is requested.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Data;

using Microsoft.SqlServer.Dts.Runtime;
using System.Xml;
using Devart.SSIS.Common;
using Devart.Licensing;

namespace Devart.SSIS.SqlShim
{
	public abstract class CommonConnectionManager : ConnectionManagerBase, IDTSComponentPersist
	{
		#region Constants

		private const string CONNECTION_STRING_PROPERTY_NAME = "ConnectionString";

		#endregion

		#region Fields

		/// <summary>
		/// Shared with subclasses; the constructor ensures it is never null.
		/// </summary>
		protected DbConnectionStringBuilder builder;
		private LicenseInfo licenseInfo;

		#endregion

		#region Abstract methods

		protected abstract string PersistElementName { get; }
		/// <summary>
		/// Evaluates once and caches the result; refresh true forces a new evaluation.
		/// </summary>
		internal LicenseInfo GetLicenseChecker(bool refresh = false)
		{
			if (licenseInfo == null || refresh)
				licenseInfo = LicenseInfo.Evaluate(this.Helper);

			return licenseInfo;
		}

		/// <summary>
		/// Activated, Expired and Trial let the call return, while every other state throws
		/// InvalidOperationException. The default label sits above the passing cases, but C#
		/// matches labels by value, so its position has no effect. The Incompatible message reads
		/// GetExpirationDate().Value, which throws if no date is set.
		/// </summary>
		internal void EnsureLicensed()
		{
			licenseInfo = this.GetLicenseChecker();
			licenseInfo.GetStatusMessage();

			ProductState state = licenseInfo.GetState();

			switch (state)
			{
				case ProductState.NotInstalled:
					throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} is not installed.",
						this.Helper.GetProviderDisplayName()));
				case ProductState.TrialExpired:
					throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} trial was expired.",
						this.Helper.GetProviderDisplayName()));
				case ProductState.Incompatible:
					throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Componentsfor {0} subscription was expired. You can use Devart SSIS versions released before {1}.",
						this.Helper.GetProviderDisplayName(),
						licenseInfo.GetExpirationDate().Value.Date.ToShortDateString()));
				default:
					throw new InvalidOperationException(string.Format("Unexpected state '{0}' of product 'Devart SSIS Data Flow Components for {1}'.",
						state, this.Helper.GetProviderDisplayName()));
				case ProductState.Activated:
				case ProductState.Expired:
				case ProductState.Trial:
					break;
			}
		}

		protected abstract IDbConnection CreateConnection(string connectionString);
		protected abstract string ValidateConnectionString(DbConnectionStringBuilder builder);
		protected abstract void UpdateConnectionString(string value);
		protected abstract string GetConnectionString();
		protected abstract void AddSecurityInfoToConnectionStringBuilder();
		protected abstract void LoadSecurityInfoFromXml(XmlElement root);
		protected abstract void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root);
		internal abstract CommonConnectionManagerBase Helper { get; }
		#endregion

		#region SSIS Implementation

		public CommonConnectionManager(DbConnectionStringBuilder builder)
		{
			if (builder == null)
				throw new ArgumentNullException("builder");
			this.builder = builder;
		}

		[RefreshProperties(RefreshProperties.All)]
		public override string ConnectionString
		{
			get
			{
				return GetConnectionString();
			}
			set
			{
				UpdateConnectionString(value);
			}
		}

		/// <summary>
		/// A non-empty message from the subclass is reported as one error event and fails
		/// validation. Null or empty means success.
		/// </summary>
		public override DTSExecResult Validate(IDTSInfoEvents infoEvents)
		{
			string message = ValidateConnectionString(builder);
			if (!string.IsNullOrEmpty(message))
			{
				infoEvents.FireError(0, string.Empty, message, string.Empty, 0);
				return DTSExecResult.Failure;
			}
			else
				return DTSExecResult.Success;
		}

		/// <summary>
		/// The license check runs before anything is opened, and the security info is added before
		/// the builder's string is read. If Open throws, the new connection is disposed and the
		/// exception is rethrown.
		/// </summary>
		public override object AcquireConnection(object txn)
		{
			EnsureLicensed();

			AddSecurityInfoToConnectionStringBuilder();

			IDbConnection connection = CreateConnection(builder.ConnectionString);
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
		/// Closes but does not dispose. A null argument is ignored, and a non-IDbConnection makes
		/// the cast throw InvalidCastException.
		/// </summary>
		public override void ReleaseConnection(object connection)
		{
			IDbConnection dataConnection = (IDbConnection)connection;
			if (dataConnection != null)
			{
				if (dataConnection.State != ConnectionState.Closed)
				{
					dataConnection.Close();
				}
			}
		}

		#endregion

		#region Internal

		/// <summary>
		/// Reads the builder directly, bypassing GetConnectionString.
		/// </summary>
		internal string ConnectionStringValue()
		{
			return builder.ConnectionString;
		}

		/// <summary>
		/// Updates a property of the connection string builder
		/// </summary>
		/// <param name="propertyName">Property name</param>
		/// <param name="value">New property value</param>
		protected void UpdateProperty(string propertyName, object value)
		{
			builder[propertyName] = value;
		}

		/// <summary>
		/// Get property value from the connection string builder
		/// </summary>
		/// <param name="propertyName">Property name</param>
		/// <returns>Property value</returns>
		protected Object GetPropertyValue(string propertyName)
		{
			return builder[propertyName];
		}

		#endregion

		#region IDTSComponentPersist Members

		public void LoadFromXML(System.Xml.XmlElement root, IDTSInfoEvents infoEvents)
		{
			// Rejects a root named differently from PersistElementName. The ConnectionString child
			// is optional; when present it goes through the setter, so UpdateConnectionString runs
			// before the security info is loaded.
			if (root.Name != PersistElementName)
				throw new Exception(Messages.FormatMessage("Persisted element is not of type {0}.", PersistElementName));

			XmlNode connectionStringNode = root.SelectSingleNode(CONNECTION_STRING_PROPERTY_NAME);
			if (connectionStringNode != null)
				ConnectionString = connectionStringNode.InnerText;

			LoadSecurityInfoFromXml(root);
		}

		/// <summary>
		/// The element is appended to the document itself, so doc must not already have a root
		/// element, because XmlDocument allows only one.
		/// </summary>
		public void SaveToXML(System.Xml.XmlDocument doc, IDTSInfoEvents infoEvents)
		{
			XmlElement connectionElement = doc.CreateElement(string.Empty, PersistElementName, string.Empty);

			XmlNode connectionStringNode = doc.CreateNode(XmlNodeType.Element, CONNECTION_STRING_PROPERTY_NAME, string.Empty);
			connectionStringNode.InnerText = ConnectionString;
			connectionElement.AppendChild(connectionStringNode);

			SaveSecurityInfoToXml(doc, connectionElement);

			doc.AppendChild(connectionElement);
		}

		protected XmlNode CreateSecurityXmlNode(XmlDocument doc, string nodeName, string text)
		{
			// Sensitive="1" makes SSIS treat the node's text according to the package protection
			// level.
			XmlAttribute sensitiveAttribute = doc.CreateAttribute("Sensitive");
			sensitiveAttribute.Value = "1";

			XmlNode securityNode = doc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
			securityNode.Attributes.Append(sensitiveAttribute);
			securityNode.InnerText = text;

			return securityNode;
		}

		#endregion

		/// <summary>
		/// Adds TLS 1.2 to the enabled protocols and keeps the others. Any exception is swallowed,
		/// leaving the setting as it was.
		/// </summary>
		protected void EnableTls12()
		{
			try
			{
				System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls12;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Replaces the process-wide setting with exactly TLS 1.0, 1.1 and 1.2, dropping any other
		/// value. Failures are swallowed here too.
		/// </summary>
		protected void EnableTls11And12()
		{
			try
			{
				System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls
								| System.Net.SecurityProtocolType.Tls11
								| System.Net.SecurityProtocolType.Tls12;
			}
			catch
			{
			}
		}
	}
}
