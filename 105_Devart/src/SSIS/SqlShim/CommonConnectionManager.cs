/*
 * Base class for the SSIS connection managers. It keeps one connection-string builder, supplied by
 * the subclass, as the state that every property, validation and connection call works on.
 * Subclasses plug in parsing, validation, connection creation and how secrets are stored.
 * AcquireConnection checks the product license first, then merges security info into the builder,
 * and only then creates and opens a connection. LoadFromXML and SaveToXML persist the connection
 * string plus whatever security nodes the subclass adds.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Data.Common;
using Microsoft.SqlServer.Dts.Runtime;
using Devart.SSIS.Common;
using Devart.li;
using System.Data;
using System.Net;

namespace Devart.SSIS.SqlShim
{

	public abstract class CommonConnectionManager : Microsoft.SqlServer.Dts.Runtime.ConnectionManagerBase, IDTSComponentPersist
	{
		private const string ConnectionStringElementName = "ConnectionString";
		/// <summary>
		/// Shared with subclasses, which read and write it through UpdateProperty, GetPropertyValue
		/// and their own typed views.
		/// </summary>
		protected DbConnectionStringBuilder builder;
		/// <summary>
		/// Cached license, filled lazily by GetLicense and refreshed on every CheckProductState
		/// call.
		/// </summary>
		private LicenseInfo _product;

		public CommonConnectionManager(DbConnectionStringBuilder builder)
		{
			// A null builder is rejected here, because every later member dereferences it without
			// checking.
			if (builder == null)
				throw new ArgumentNullException("builder");

			this.builder = builder;
		}

		protected abstract string PersistElementName { get; }

		#region Abstract methods

		protected abstract IDbConnection CreateConnection(string connectionString);
		protected abstract string ValidateConnectionString(DbConnectionStringBuilder builder);
		protected abstract void UpdateConnectionString(string value);
		protected abstract string GetConnectionString();
		protected abstract void AddSecurityInfoToConnectionStringBuilder();
		protected abstract void LoadSecurityInfoFromXml(XmlElement root);
		protected abstract void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root);

		internal abstract ComponentDescriptor Helper { get; }

		#endregion

		#region Properties

		[RefreshProperties(RefreshProperties.All)]
		public override string ConnectionString
		{
			get { return GetConnectionString();	}
			set { UpdateConnectionString(value); }
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Only the first message from ValidateConnectionString is reported. A null or empty result
		/// means success.
		/// </summary>
		public override DTSExecResult Validate(IDTSInfoEvents infoEvents)
		{
			string error = ValidateConnectionString(builder);
			if (!string.IsNullOrEmpty(error))
			{
				infoEvents.FireError(0, string.Empty, error, string.Empty, 0);
				return DTSExecResult.Failure;
			}
			return DTSExecResult.Success;
		}

		public override object AcquireConnection(object txn)
		{
			// The license check comes first, so an unlicensed product fails before any network
			// work. Security info is then merged into the builder before its string is read.
			CheckProductState();

			AddSecurityInfoToConnectionStringBuilder();
			IDbConnection connection = CreateConnection(builder.ConnectionString);
			try
			{
				connection.Open();
			}
			catch
			{
				// A connection that fails to open is disposed here, and the original exception is
				// rethrown unchanged.
				connection.Dispose();
				throw;
			}

			return connection;
		}

		public override void ReleaseConnection(object connection)
		{
			// A connection that is already closed is skipped. The connection is closed but not
			// disposed here.
			IDbConnection conn = (IDbConnection)connection;
			if (conn != null && conn.State != ConnectionState.Closed)
				conn.Close();
		}
		#endregion

		#region Internals

		internal string GetConnectionStringValue()
		{
			return builder.ConnectionString;
		}

		#endregion


		#region Public
		protected void UpdateProperty(string propertyName, object value)
		{
			builder[propertyName] = value;
		}

		protected object GetPropertyValue(string propertyName)
		{
			return builder[propertyName];
		}

		internal LicenseInfo GetLicense(bool refresh = false)
		{
			// The license is created once and reused until a caller asks for refresh.
			if (_product == null || refresh)
				_product = LicenseInfo.Instance(Helper);

			return _product;
		}

		internal void CheckProductState()
		{
			// The state is checked in order. NotInstalled, TrialExpired and Incompatible each
			// throw with their own message. Activated, Expired and Trial pass. Any other state
			// throws as unexpected. The Incompatible message reads BuildDate.Value, so that state
			// needs a build date to be present.
			_product = GetLicense();
			_product.VerifyLicensing();
			if (_product.State == ProductState.NotInstalled)
			{
				throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} is not installed.", Helper.GetShortName()));
			}
		  else if (_product.State == ProductState.TrialExpired)
			{
				throw new InvalidOperationException(string.Format(
					"Devart SSIS Data Flow Components for {0} trial was expired.",
					Helper.GetShortName()));
			}
		  else if (_product.State == ProductState.Incompatible)
			{
				throw new InvalidOperationException(string.Format(
					"Devart SSIS Data Flow Componentsfor {0} subscription was expired. You can use Devart SSIS versions released before {1}.",
					Helper.GetShortName(),
					_product.BuildDate.Value.Date.ToShortDateString()));
			}
		  else if (_product.State == ProductState.Activated ||
				_product.State == ProductState.Expired ||
				_product.State == ProductState.Trial)
			{
				return;
			}

			throw new InvalidOperationException(string.Format(
				"Unexpected state '{0}' of product 'Devart SSIS Data Flow Components for {1}'.",
				_product.State, Helper.GetShortName()));
		}

		#endregion

		#region IDTSComponentPersist Members

		/// <summary>
		/// Loads the connection manager properties from the persisted XML element.
		/// </summary>
		/// <param name="root">The XML element with which to load the connection manager properties into..</param>
		/// <param name="infoEvents">This parameter is used by the runtime engine to capture information, warning, 
		///error events as they occur and to store these events internally.</param>
		public void LoadFromXML(System.Xml.XmlElement root, IDTSInfoEvents infoEvents)
		{
			// The root element's name must equal PersistElementName, otherwise loading stops with
			// an exception.
			if (root.Name != PersistElementName)
				throw new Exception(String.Format("Persisted element is not of type {0}.", PersistElementName));

			// The ConnectionString child is optional. It is applied through the property, so the
			// subclass's UpdateConnectionString runs before the security info is loaded on top.
			XmlNode node = root.SelectSingleNode(ConnectionStringElementName);
			if (node != null)
				ConnectionString = node.InnerText;

			LoadSecurityInfoFromXml(root);
		}

		/// <summary>
		/// Saves the connection manager properties to the XML document.
		/// </summary>
		/// <param name="doc">The XmlDocument with which we will append the node containing the connection manager properties.</param>
		/// <param name="infoEvents">This parameter is used by the runtime engine to capture information, warning, 
		///error events as they occur and to store these events internally.</param>
		public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
		{
			// The string written here comes from the ConnectionString getter, that is, from the
			// subclass's GetConnectionString.
			XmlElement root = doc.CreateElement(string.Empty, PersistElementName, string.Empty);

			XmlElement node = (XmlElement)doc.CreateNode(XmlNodeType.Element, ConnectionStringElementName, string.Empty);
			node.InnerText = ConnectionString;
			root.AppendChild(node);

			SaveSecurityInfoToXml(doc, root);

			doc.AppendChild(root);
		}	
		#endregion

		#region Helper xml functions
		
		protected XmlNode CreateSecurityXmlNode(XmlDocument doc, string nodeName, string text)
		{
			// Sensitive="1" is the SSIS marker that lets the package protection level handle this
			// node as a secret.
			XmlAttribute attribute = doc.CreateAttribute("Sensitive");
			attribute.Value = "1";

			XmlNode node = doc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
			node.Attributes.Append(attribute);

			node.InnerText = text;
			return node;
		}
		
		protected void EnableTls12()
		{
			try
			{
				// Adds TLS 1.2 to the process-wide ServicePointManager setting and keeps the
				// protocols already enabled. Any failure is ignored.
				ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
			}
			catch { }
		}

		protected void EnableTls11And12()
		{
			try
			{
				// Unlike EnableTls12, this replaces the process-wide setting with exactly TLS 1.0,
				// 1.1 and 1.2, dropping any other protocol that was enabled.
				var allowedSecurityProtocols = SecurityProtocolType.Tls;
				allowedSecurityProtocols |= SecurityProtocolType.Tls11;
				allowedSecurityProtocols |= SecurityProtocolType.Tls12;

				ServicePointManager.SecurityProtocol = allowedSecurityProtocols;
			}
			catch { }
		}
		#endregion
	}
}
