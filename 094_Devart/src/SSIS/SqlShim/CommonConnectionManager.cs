/*
 * The shared base for the SSIS connection managers. It owns a connection string builder supplied
 * by the subclass and routes ConnectionString through abstract get and update hooks. Validation,
 * connection acquisition and XML persistence are built on further hooks. AcquireConnection checks
 * the product license, lets the subclass add security info to the builder, then creates and opens
 * a connection from the builder's full string. SaveToXML writes the connection string, then the
 * subclass's security nodes, under one element. LoadFromXML checks that element's name and reads
 * them back in the same order.
 */
using Devart.Common;
using Devart.li;
using Devart.SSIS.Common;
using System;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using System.Xml;
using Microsoft.SqlServer.Dts.Runtime;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Xml.Schema;

namespace Devart.SSIS.SqlShim
{
	public abstract class CommonConnectionManager : ConnectionManagerBase, IDTSComponentPersist
	{
		protected abstract string PersistElementName { get; }

		protected DbConnectionStringBuilder builder;
		private const string connectionStringAttr = "ConnectionString";

    private ProductLicense license;

		/// <summary>
		/// A null builder is refused here, which is why the other members use the field without
		/// checking it.
		/// </summary>
		public CommonConnectionManager(DbConnectionStringBuilder builder)
		{
			if (builder == null)
				throw new ArgumentNullException("builder");
			this.builder = builder;
		}

		[RefreshProperties(RefreshProperties.All)]
		public override string ConnectionString
		{
			get { return this.GetConnectionString(); }
			set { this.UpdateConnectionString(value); }
		}

		protected abstract IDbConnection CreateConnection(string connectionString);

		#region Overrides of ConnectionManagerBase

		/// <summary>
		/// Any non-empty message fails validation and is raised once as an error with code 0.
		/// </summary>
		public override DTSExecResult Validate(IDTSInfoEvents infoEvents)
		{
			string invalidProperty = this.ValidateConnectionString(this.builder);
			if (!string.IsNullOrEmpty(invalidProperty))
			{
				infoEvents.FireError(0, string.Empty, invalidProperty, string.Empty, 0);
				return DTSExecResult.Failure;
			}

			return DTSExecResult.Success;
		}

		public override object AcquireConnection(object txn)
		{
      this.EnsureLicensed();

			this.AddSecurityInfoToConnectionStringBuilder();
			// Uses the builder's full string rather than the ConnectionString property, which a
			// subclass may return with secrets stripped.
			IDbConnection connection = this.CreateConnection(this.builder.ConnectionString);
			// If Open throws, the connection is disposed and the original exception is rethrown,
			// so a failed acquire leaves nothing open.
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

		public override void ReleaseConnection(object connection)
		{
			// The direct cast throws for an object that is not an IDbConnection. A null reference
			// passes the cast and is skipped by the check.
			IDbConnection dbConnection = (IDbConnection)connection;
			if (dbConnection != null && dbConnection.State != ConnectionState.Closed)
				dbConnection.Close();
		}

		#endregion

		#region Helper methods

		protected abstract string ValidateConnectionString(DbConnectionStringBuilder builder);
		protected abstract void UpdateConnectionString(string value);
		protected abstract string GetConnectionString();
		protected abstract void AddSecurityInfoToConnectionStringBuilder();

		internal string BuilderConnectionString()
		{
			return this.builder.ConnectionString;
		}

    protected void UpdateProperty(string propertyName, object value)
    {
      builder[propertyName] = value;
    }

    protected object GetPropertyValue(string propertyName)
    {
      return builder[propertyName];
    }
    #endregion

    #region Flavors and Licenses
		
		/// <summary>
		/// The license is created on first use, or again when force is true. Otherwise the cached
		/// object is returned.
		/// </summary>
		internal ProductLicense GetLicense(bool force = false)
		{
      if (this.license == null || force)
        this.license = ProductLicense.Create(this.Helper);
			return this.license;
    }

		/// <summary>
		/// Activated, Expired and Trial states are allowed to continue. NotInstalled, TrialExpired,
		/// Incompatible and any other state throw InvalidOperationException naming the product from
		/// Helper.
		/// </summary>
		internal void EnsureLicensed()
		{
			this.license = this.GetLicense();
			this.license.CheckProduct();
			switch (this.license.ProductState())
			{
				case ProductState.NotInstalled:
					throw new InvalidOperationException(String.Format("Devart SSIS Data Flow Components for {0} is not installed.", Helper.GetProductName()));
				case ProductState.TrialExpired:
					throw new InvalidOperationException(String.Format("Devart SSIS Data Flow Components for {0} trial was expired.", Helper.GetProductName()));
				case ProductState.Incompatible:
					// If ReleaseDate returns null, reading Value throws InvalidOperationException
					// before this message is built.
					throw new InvalidOperationException(String.Format("Devart SSIS Data Flow Componentsfor {0} subscription was expired. You can use Devart SSIS versions released before {1}.", Helper.GetProductName(), this.license.ReleaseDate().Value.Date.ToShortDateString()));
				case ProductState.Activated:
				case ProductState.Expired:
				case ProductState.Trial:
					return;
				default:
					throw new InvalidOperationException(String.Format("Unexpected state '{0}' of product 'Devart SSIS Data Flow Components for {1}'.", this.license.ProductState(), Helper.GetProductName()));
			}
    }

    #endregion
    #region IDTSComponentPersist Members

    public void LoadFromXML(XmlElement root, IDTSInfoEvents infoEvents)
		{
			// Only the element name is checked. Any other root name aborts the load with a plain
			// Exception.
			if (root.Name != this.PersistElementName)
				throw new Exception(String.Format("Persisted element is not of type {0}.", this.PersistElementName));

			XmlNode node = root.SelectSingleNode(connectionStringAttr);
			// Assigning the property runs the subclass's UpdateConnectionString, so its merge
			// rules apply to the stored text.
			if (node != null)
				this.ConnectionString = node.InnerText;

			this.LoadSecurityInfoFromXml(root);
		}

		protected abstract void LoadSecurityInfoFromXml(XmlElement root);

		public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
		{
			XmlElement root = doc.CreateElement(string.Empty, this.PersistElementName, string.Empty);

			XmlNode node = doc.CreateNode(XmlNodeType.Element, connectionStringAttr, string.Empty);
			node.InnerText = this.ConnectionString;
			root.AppendChild(node);

			this.SaveSecurityInfoToXml(doc, root);

			// The element is appended to doc itself, and XmlDocument allows only one document
			// element, so doc must not already have one.
			doc.AppendChild(root);
		}

		protected abstract void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root);

		#endregion

		/// <summary>
		/// Builds an element that carries Sensitive="1" and uses the given text as its content.
		/// </summary>
		protected XmlNode CreateSecurityXmlNode(XmlDocument doc, string nodeName, string text)
		{
			XmlAttribute attribute = doc.CreateAttribute("Sensitive");
			attribute.Value = "1";
			XmlNode node = doc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
			node.Attributes.Append(attribute);
			node.InnerText = text;
			return node;
		}

		/// <summary>
		/// Adds TLS 1.2 to the process-wide protocol set while keeping the protocols already
		/// enabled. Any exception is ignored.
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
		/// Replaces the process-wide set with exactly TLS 1.0, 1.1 and 1.2, dropping any others.
		/// Exceptions are ignored, and the setting affects every later connection in the process.
		/// </summary>
		protected void EnableTls11And12()
		{
			try
			{
				System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
			}
			catch
			{
			}
		}

		internal abstract ComponentHelper Helper { get; }
	}
}
