/*
 * Abstract base for SSIS connection managers that keeps all settings in one
 * DbConnectionStringBuilder, which derived classes read and write by keyword. The ConnectionString
 * property, validation, connection creation and secret handling are delegated to abstract members.
 * AcquireConnection first requires an accepted license state, then lets the subclass add its
 * secrets, and then creates and opens the connection. Persistence writes an element named by
 * PersistElementName with a ConnectionString child plus the subclass's security nodes, and loads
 * them back in the same order.
 */
using System;
using Devart.SSIS.Common;
using System.ComponentModel;
using System.Xml;
using System.Net;
using Devart.Common;
using Devart.li;
using System.Data.Common;
using Microsoft.SqlServer.Dts.Runtime;
using System.Data;

namespace Devart.SSIS.SqlShim
{
    public abstract class CommonConnectionManager : ConnectionManagerBase, IDTSComponentPersist
    {
        private const string ConnectionStringNodeName = "ConnectionString";
        /// <summary>
        /// The single settings store; the constructor guarantees it is non-null.
        /// </summary>
        protected DbConnectionStringBuilder builder;
        /// <summary>
        /// Cached by GetLicenseChecker and reused until a reload is requested.
        /// </summary>
        private LicenseChecker licenseChecker;
        protected abstract string PersistElementName { get; }

        public CommonConnectionManager(DbConnectionStringBuilder builder)
        {
            if (builder == null) throw new ArgumentNullException("builder");
            this.builder = builder;
        }

        #region Connection Manager API functions

        [RefreshProperties(RefreshProperties.All)]
        public override string ConnectionString
        {
            get
            {
                // Both directions go to derived classes, so the text read back need not equal the
                // text assigned; GetConnectionStringText returns the builder's own text.
                return GetConnectionString();
            }
            set
            {
                UpdateConnectionString(value);
            }
        }

        public override DTSExecResult Validate(IDTSInfoEvents infoEvents)
        {
            // A null or empty message means success; otherwise the message is raised as a single
            // error event with code 0 and validation fails.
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
            // The license state is checked first, so no connection is created for a state that
            // EnsureProductActivated rejects.
            EnsureProductActivated();

            // Secrets must be added before builder.ConnectionString is read, or the new connection
            // would be built without them.
            AddSecurityInfoToConnectionStringBuilder();
            IDbConnection connection = CreateConnection(builder.ConnectionString);
            try
            {
                connection.Open();
            }
            catch
            {
                // A connection that fails to open is disposed, and the original exception is
                // rethrown unchanged.
                connection.Dispose();
                throw;
            }
            return connection;
        }

        public override void ReleaseConnection(object connection)
        {
            // A non-IDbConnection argument makes this cast throw InvalidCastException; null passes
            // and is ignored, and a connection that is already closed is left alone.
            IDbConnection dbConnection = (IDbConnection)connection;
            if (dbConnection != null && dbConnection.State != ConnectionState.Closed)
            {
                dbConnection.Close();
            }
        }

        #endregion

        internal string GetConnectionStringText()
        {
            return builder.ConnectionString;
        }

        /// <summary>
        /// Updates a property value by name. Used for access to properties in derived property.
        /// </summary>
        protected void UpdateProperty(string propertyName, object value)
        {
            builder[propertyName] = value;
        }

        /// <summary>
        /// Gets a property value by name. Used for access to properties in derived property.
        /// </summary>
        protected object GetPropertyValue(string propertyName)
        {
            return builder[propertyName];
        }

        /// <summary>
        /// Reuses the cached checker unless none exists yet or reload is true, in which case a new
        /// one is built from Helper.
        /// </summary>
        internal LicenseChecker GetLicenseChecker(bool reload = false)
        {
            if (licenseChecker == null || reload)
                licenseChecker = LicenseChecker.a(Helper);

            return licenseChecker;
        }

        internal void EnsureProductActivated()
        {
            licenseChecker = GetLicenseChecker();
            licenseChecker.l();
            // Activated, Expired and Trial return normally, while NotInstalled, TrialExpired,
            // Incompatible and any other state throw InvalidOperationException naming the product
            // through Helper.f0.
            switch (licenseChecker.d())
            {
                default:
                    throw new InvalidOperationException(string.Format("Unexpected state '{0}' of product 'Devart SSIS Data Flow Components for {1}'.", licenseChecker.d(), Helper.f0()));
                case ProductState.NotInstalled:
                    throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} is not installed.", Helper.f0()));
                case ProductState.TrialExpired:
                   throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} trial was expired.", Helper.f0()));
                case ProductState.Incompatible:
                    throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Componentsfor {0} subscription was expired. You can use Devart SSIS versions released before {1}.", Helper.f0(), licenseChecker.k().Value.Date.ToShortDateString()));
                case ProductState.Activated:
                case ProductState.Expired:
                case ProductState.Trial:
                    break;
            }
        }

        protected abstract IDbConnection CreateConnection(string connectionString);

        protected abstract string ValidateConnectionString(DbConnectionStringBuilder builder);

        protected abstract void UpdateConnectionString(String value);

        protected abstract string GetConnectionString();

        protected abstract void AddSecurityInfoToConnectionStringBuilder();

        internal abstract ComponentHelperBase Helper { get; }

        #region IDTSComponentPersist methods

        public void LoadFromXML(XmlElement root, IDTSInfoEvents infoEvents)
        {
            // The root element's name must equal PersistElementName exactly, or loading throws
            // before anything is changed.
            if (root.Name != PersistElementName)
                throw new Exception(SsisMessages.a("Persisted element is not of type {0}.", PersistElementName));

            XmlNode xmlNode = root.SelectSingleNode(ConnectionStringNodeName);
            // A missing ConnectionString node leaves the current settings in place; when present,
            // the text goes through UpdateConnectionString.
            if (xmlNode != null)
                ConnectionString = xmlNode.InnerText;

            // Security nodes are read after the connection string so they can supply or override
            // the secrets.
            LoadSecurityInfoFromXml(root);
        }

        protected abstract void LoadSecurityInfoFromXml(XmlElement root);

        public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
        {
            // The root element has no namespace and is added to doc only after all children are
            // appended; doc must not already have a document element, or XmlDocument.AppendChild
            // throws.
            XmlElement root = doc.CreateElement(string.Empty, PersistElementName, string.Empty);
            XmlNode xmlNode = doc.CreateNode(XmlNodeType.Element, ConnectionStringNodeName, string.Empty);
            xmlNode.InnerText = ConnectionString;
            root.AppendChild(xmlNode);

            SaveSecurityInfoToXml(doc, root);

            doc.AppendChild(root);
        }

        protected abstract void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root);

        #endregion

        protected XmlNode CreateSecurityXmlNode(XmlDocument doc, string nodeName, string text)
        {
            // Adds an attribute Sensitive with value "1" to the element; the caller must append
            // the returned node itself.
            XmlAttribute xmlAttribute = doc.CreateAttribute("Sensitive");
            xmlAttribute.Value = "1";

            XmlNode xmlNode = doc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
            xmlNode.Attributes.Append(xmlAttribute);
            xmlNode.InnerText = text;
            
            return xmlNode;
        }

        protected void EnableTls12()
        {
            try
            {
                // The OR keeps any protocols that are already enabled and adds Tls12.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            }
            catch 
            {
                //ignore TLS12 unsupported
            }
        }

        protected void EnableTls11And12()
        {
            try
            {
                // Assigns exactly Tls, Tls11 and Tls12 to the process-wide setting, so any other
                // protocol enabled earlier, including one added elsewhere, is removed.
                SecurityProtocolType protocol = SecurityProtocolType.Tls;
                protocol |= SecurityProtocolType.Tls11;
                protocol |= SecurityProtocolType.Tls12;
                ServicePointManager.SecurityProtocol = protocol;
            }
            catch
            {
                //ignore TLS12 unsupported
            }
        }
    }
}
