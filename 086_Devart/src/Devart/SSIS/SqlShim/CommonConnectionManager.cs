/*
 * Serves as the shared base for SSIS connection managers built around a DbConnectionStringBuilder
 * that subclasses supply and then access through UpdateProperty and GetPropertyValue. The
 * connection string, validation, connection creation and secret handling are left to abstract
 * members, and this class sets the order in which they run. AcquireConnection checks the license,
 * adds security info, then creates and opens the connection. SaveToXML and LoadFromXML persist the
 * string together with the sensitive elements.
 */
using Microsoft.SqlServer.Dts.Runtime;
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Net;
using System.Runtime.Remoting;
using System.Xml;

namespace Devart.SSIS.SqlShim {
	public abstract class CommonConnectionManager : ConnectionManagerBase, IDTSComponentPersist {

		private const string ConnectionStringKeyword = "ConnectionString";

		protected DbConnectionStringBuilder builder;

		private li.LicenseManager _licenser;

        public CommonConnectionManager(DbConnectionStringBuilder builder) {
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

		internal abstract Common.SsisHelper Helper { get; }


		[RefreshProperties(RefreshProperties.All)]
		public override string ConnectionString {
			get { return GetConnectionString(); }
			set { UpdateConnectionString(value); }
        }

        /// <summary>
        /// Any non-empty message fails validation and is raised as one error event with code 0;
        /// null or empty passes.
        /// </summary>
        public override DTSExecResult Validate(IDTSInfoEvents infoEvents) {
            string errorMessage = ValidateConnectionString(builder);
            if (!string.IsNullOrEmpty(errorMessage)) {
                infoEvents.FireError(0, string.Empty, errorMessage, string.Empty, 0);
                return DTSExecResult.Failure;
            }
            return DTSExecResult.Success;
        }

        public override object AcquireConnection(object txn) {
			EnsureLicensed();
			AddSecurityInfoToConnectionStringBuilder();
			IDbConnection conn = CreateConnection(builder.ConnectionString);
            // If Open throws, the connection is disposed before the exception is rethrown, so a
            // failed open leaves no undisposed connection behind.
            try {
                conn.Open();
            }
            catch {
                conn.Dispose();
                throw;
            }
			return conn;
        }

        /// <summary>
        /// A null argument is ignored and an already closed connection is left alone; the
        /// connection is closed but not disposed.
        /// </summary>
        public override void ReleaseConnection(object connection) {
            IDbConnection nativeConnection = (IDbConnection)connection;
			if (nativeConnection != null) {
				if (nativeConnection.State != ConnectionState.Closed)
					nativeConnection.Close();
			}
		}

		internal string GetBuilderConnectionString() {
			return builder.ConnectionString;
		}

		protected void UpdateProperty(string propertyName, object value) => builder[propertyName] = value;

		protected object GetPropertyValue(string propertyName) => builder[propertyName];

		/// <summary>
		/// The license manager is created once and then reused; passing forceCreate rebuilds it
		/// from Helper.
		/// </summary>
		internal li.LicenseManager GetLicenseManager(bool forceCreate = false) {
			if (this._licenser == null || forceCreate)
				this._licenser = li.LicenseManager.a(Helper);
			return this._licenser;
		}

		internal void EnsureLicensed() {
			this._licenser = this.GetLicenseManager();
			this._licenser.l();
			// Activated, Expired and Trial let the call continue. NotInstalled, TrialExpired and
			// Incompatible throw InvalidOperationException with a product-specific message, and so
			// does any other state through the default branch.
			switch (this._licenser.d()) {							
				case li.ProductState.NotInstalled:
					throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} is not installed.", (object)Helper.f0()));
				case li.ProductState.TrialExpired:
					throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} trial was expired.", (object)Helper.f0()));
				case li.ProductState.Incompatible:
					string format = "Devart SSIS Data Flow Componentsfor {0} subscription was expired. You can use Devart SSIS versions released before {1}.";
					string str = Helper.f0();
					DateTime? nullable = this._licenser.k();
					DateTime dateTime = nullable.Value;
					string shortDateString = dateTime.Date.ToShortDateString();
					throw new InvalidOperationException(string.Format(format, str, shortDateString));
				default:
					throw new InvalidOperationException(string.Format("Unexpected state '{0}' of product 'Devart SSIS Data Flow Components for {1}'.", (object)this._licenser.d(), (object)Helper.f0()));
				case li.ProductState.Activated:
				case li.ProductState.Expired:
				case li.ProductState.Trial:
					break;
			}
		}

		public void LoadFromXML(XmlElement root, IDTSInfoEvents infoEvents) {
			// The root element must be named PersistElementName. The connection string is applied
			// before LoadSecurityInfoFromXml, so the secrets from their own elements are set after
			// the string has replaced the builder's values.
			if (root.Name != PersistElementName)
				throw new Exception(string.Format("Persisted element is not of type {0}.", PersistElementName));
			XmlNode element = root.SelectSingleNode(ConnectionStringKeyword);
			if (element != null)
				ConnectionString = element.InnerText;
			LoadSecurityInfoFromXml(root);
		}

		public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents) {
			XmlElement root = doc.CreateElement(string.Empty, PersistElementName, string.Empty);
			XmlNode connectionStringNode = doc.CreateNode(XmlNodeType.Element, ConnectionStringKeyword, string.Empty);
			connectionStringNode.InnerText = ConnectionString;
			root.AppendChild(connectionStringNode);
			SaveSecurityInfoToXml(doc, root);
			doc.AppendChild(root);
		}

		/// <summary>
		/// SSIS treats elements that carry Sensitive="1" as sensitive data and applies the package
		/// protection level to them.
		/// </summary>
		protected XmlNode CreateSecurityXmlNode(XmlDocument doc, string nodeName, string text) {
			XmlAttribute sensitiveAttr = doc.CreateAttribute("Sensitive");
			sensitiveAttr.Value = "1";
			XmlNode securityNode = doc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
			securityNode.Attributes.Append(sensitiveAttr);
			securityNode.InnerText = text;
			return securityNode;
        }

        /// <summary>
        /// Adds TLS 1.2 to the process-wide ServicePointManager protocol set and keeps the
        /// protocols already enabled; any exception from the setting is swallowed.
        /// </summary>
        protected void EnableTls12() {
            try {
				ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            }
            catch {
			}
		}

		/// <summary>
		/// Replaces the process-wide set with exactly TLS 1.0, 1.1 and 1.2, dropping any others;
		/// exceptions are swallowed.
		/// </summary>
		protected void EnableTls11And12() {
            try {
				ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
			}
			catch {
			}
		}
	}
}
