using Devart.li;
using Devart.SSIS.Common;
using Microsoft.SqlServer.Dts.Runtime;
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Xml;

namespace Devart.SSIS.SqlShim
{
  /// <summary>
  /// Common base class for connection managers
  /// </summary>
  public abstract class CommonConnectionManager : ConnectionManagerBase, IDTSComponentPersist
  {
    /// <summary>
    /// Name of the 'ConnectionString' node in xml document 
    /// </summary>
    private const string m_ConnectionStringXmlTag = "ConnectionString";
    /// <summary>
    /// Instance of dedicated DbConnectionStringBuilder descendant 
    /// </summary>
    protected DbConnectionStringBuilder builder;

    /// <summary>
    /// Created lazily on first use by GetLicenseChecker and reused across calls unless a reset is
    /// requested.
    /// </summary>
    private LicenseChecker m_licenseManager;

    /// <summary>
    /// Top level element name of the connection manager persisted value 
    /// </summary>
    protected abstract string PersistElementName { get; }

    /// <summary>
    /// Creates a connection object based on the specified <paramref name="connectionString"/>.
    /// </summary>
    /// <para>Remarks</para>
    /// <para>This overridable method is used to create a connection object to allow other methods in the <see cref="CommonConnectionManager"/> base class to manage connections in a generic way.</para>
    /// <param name="connectionString">The connection string.</param>
    /// <returns></returns>
    protected abstract IDbConnection CreateConnection(string connectionString);

    /// <summary>
    /// Validates the specified builder according to the SSIS connection manager UI.
    /// </summary>
    /// <para>Remarks</para>
    /// <para>This overridable method is used to validate the connection string provided by the user in SSIS design surface.</para>
    /// <param name="builder">The connection string builder</param>
    /// <returns></returns>
    protected abstract string ValidateConnectionString(DbConnectionStringBuilder builder);

    /// <summary>
    /// Updates the connection string of the connection manager according to the specified parameter.
    /// </summary>
    /// <para>Remarks</para>
    /// <para>This overridable method makes it possible for subclasses of <see cref="CommonConnectionManager"/> to update the <see cref="ConnectionManagerBase.ConnectionString">ConnectionString</see> property of the connection manager.</para>
    /// <param name="value">The new connection string.</param>
    protected abstract void UpdateConnectionString(string value);

    /// <summary>
    /// Retrieves the connection string of the connection manager at design time.
    /// </summary>
    /// <para>Remarks</para>
    /// <para>This overridable method makes it possible for subclasses of <see cref="CommonConnectionManager"/> to retrieve the <see cref="ConnectionManagerBase.ConnectionString">ConnectionString</see> property of the connection manager.</para>
    /// <returns>
    /// The connection string of the connection manager.
    /// </returns>
    protected abstract string GetConnectionString();

    /// <summary>
    /// Adds connection info with passwords to ConnectionStringBuilder
    /// </summary>
    protected abstract void AddSecurityInfoToConnectionStringBuilder();

    /// <summary>
    /// Loads connection info with passwords from xml element
    /// </summary>
    /// <para>Remarks</para>
    /// <para>This overridable method makes it possible for subclasses of <see cref="CommonConnectionManager"/> to deserialize the connection security information.</para>
    /// <param name="root">The root element of connection manager's xml serialization.</param>
    protected abstract void LoadSecurityInfoFromXml(XmlElement root);

    /// <summary>
    /// Saves connection info with passwords in xml element as sensitive nodes
    /// </summary>
    /// <para>Remarks</para>
    /// <para>This overridable method makes it possible for subclasses of <see cref="CommonConnectionManager"/> to serialize the connection security information.</para>
    /// <param name="doc">XmlDocument</param>
    /// <param name="root">The element which connection manager connections will add their values to</param>
    protected abstract void SaveSecurityInfoToXml(XmlDocument doc, XmlElement root);

    /// <summary>
    /// Supplies the product-specific helper used for the licence check and for product names in
    /// error messages.
    /// </summary>
    internal abstract ConnectionHelper Helper { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="CommonConnectionManager"/> class.
    /// </summary>
    public CommonConnectionManager(DbConnectionStringBuilder builder)
    {
      // The builder is the single store for all connection properties; every property get and set
      // goes through it, so it may not be null.
      if (builder == null)
        throw new ArgumentNullException("builder");
      this.builder = builder;
    }

    /// <summary>
    /// The connection string
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    public override string ConnectionString
    {
      // The getter and setter are asymmetric: the getter returns whatever the subclass builds for
      // display, while the setter hands the raw string to the subclass to split into builder and
      // secrets.
      get { return GetConnectionString(); }
      set { UpdateConnectionString(value); }
    }

    /// <summary>
    /// Validates the current properties of the connection manager.
    /// </summary>
    /// <para>Remarks</para>
    /// <para>When <see cref="Validate(IDTSInfoEvents)">Validate</see> is called, the connection manager must ensure that all of its properties are set to pass initial run-time validation.</para>
    /// <param name="infoEvents">An object that implements the <see langword="IDTSInfoEvents"/> interface that collects events raised by the connection manager during the execution of a package. Events provide feedback regarding the progress of a package. For example, the success or failure of the connection manager validation is reported as an event.</param>
    /// <returns>
    /// A value that indicates the outcome of validation.</returns>
    public override DTSExecResult Validate(IDTSInfoEvents infoEvents)
    {
      // Calls the method 'ValidateConnectionString' to check if the connection string properties are valid. 
      string problem = ValidateConnectionString(builder);
      // Validation reports at most one problem, the first one found, with error code 0.
      if (!string.IsNullOrEmpty(problem))
      {
        infoEvents.FireError(0, string.Empty, problem, string.Empty, 0);
        return DTSExecResult.Failure;
      }

      // All tests OK...
      return DTSExecResult.Success;
    }

    /// <summary>
    /// Returns a connection based on the specific <paramref name="txn"/> object.
    /// </summary>
    /// <para>Remarks</para>
    /// <para>When <see cref="AcquireConnection(Object)">AcquireConnection</see> is called, the connection manager supplies an instance of the run-time connection type defined by the connection manager. If it was invoked in the context of a transaction, the connection manager determines if a connection is under the specified transaction exists, and returns that connection; otherwise, it creates a new connection, enlists it in the transaction, and returns it.</para>
    /// <para>When executing a package, the SSIS runtime calls this method every time a task calls the connection manager to determine which connection to use. The connection manager is free to return the same connection instance or a new connection instance. The implementation of this method differs based on the type of run-time connection used by the connection manager and these differences are exposed when a package is run. Packages are responsible to ensure that connections are properly used, shared, and released.</para>
    /// <param name="txn">The <see langword="Object"/> representing the transaction to which the connection should enlist. If no transaction is required, the parameter may be a null reference (<see langword="Nothing"/> in Visual Basic). </param>
    /// <exception cref="InvalidOperationException">Could not open connection.</exception>
    /// <remarks>It's the responsibility of the caller to close the connection. </remarks>
    /// <returns>
    /// An open connection.</returns>
    public override object AcquireConnection(object txn)
    {
      // The licence is checked before any credential is added or network call made; an unusable
      // licence throws InvalidOperationException and no connection is created.
      CheckProductState();

      // Secrets are kept out of the plain builder until this point, so they must be merged before
      // the connection string is read below.
      AddSecurityInfoToConnectionStringBuilder();

      // Create the connection object.
      IDbConnection connection = CreateConnection(builder.ConnectionString);
      // A failure to open disposes the connection object and propagates to the caller.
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
    /// Releases the connection.
    /// </summary>
    /// <para>Remarks</para>
    /// <para>The <see cref="ReleaseConnection(Object)">ReleaseConnection</see> method is called every time a task finishes using a connection. It is the connection manager's responsibility to close or release the connection when this method is called.</para>
    /// <param name="connection">The connection object.</param>
    public override void ReleaseConnection(object connection)
    {
      // A cast of a non-IDbConnection throws InvalidCastException; null passes the cast and is
      // ignored, as is a connection already closed.
      var conn = (IDbConnection)connection;
      if (conn != null && conn.State != ConnectionState.Closed)
        conn.Close();
    }

    internal string BuilderConnectionString()
    {
      return builder.ConnectionString;
    }

    /// <summary>
    /// Updates the value of the builder connection property. Calls when the UI is changed.
    /// </summary>
    /// <param name="propertyName">Name of the connection property</param> 
    /// <param name="value">Value of the connection property</param>
    protected void UpdateProperty(string propertyName, object value)
    {
      // Builder keyword lookup decides which names are accepted; an unknown keyword is rejected by
      // the builder rather than stored here.
      builder[propertyName] = value;
    }

    /// <summary>
    /// Returns value for the specified connection property
    /// </summary>
    /// <para>Remarks</para>
    /// <para> It is used in UI Controls while initialization.</para>
    /// <param name="propertyName">Name of the connection property</param>
    /// <returns>Value from the connection string</returns>
    protected object GetPropertyValue(string propertyName)
    {
      return this.builder[propertyName];
    }

    internal LicenseChecker GetLicenseChecker(bool reset = false)
    {
      // Passing reset true forces a new checker, for example after licence data changes; otherwise
      // the cached one is returned.
      if (m_licenseManager == null || reset)
        m_licenseManager = LicenseChecker.Create(Helper);

      return m_licenseManager;
    }

    internal void CheckProductState()
    {
      m_licenseManager = GetLicenseChecker(false);

      // Refresh runs on every call so a licence change is picked up at the next connection attempt
      // rather than only at first use.
      m_licenseManager.Refresh();
      switch (m_licenseManager.GetState())
      {
        // Expired is allowed through alongside Activated and Trial, while TrialExpired and
        // Incompatible stop the connection; any unlisted state also throws.
        case ProductState.NotInstalled:
          throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} is not installed.", Helper.ProductCodename()));
        case ProductState.TrialExpired:
          throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Components for {0} trial was expired.", Helper.ProductCodename()));
        case ProductState.Incompatible:
          // Assumes GetSubsExpired has a value whenever the state is Incompatible; a null value
          // would throw InvalidOperationException from Value.
          throw new InvalidOperationException(string.Format("Devart SSIS Data Flow Componentsfor {0} subscription was expired. You can use Devart SSIS versions released before {1}.", Helper.ProductCodename(), m_licenseManager.GetSubsExpired().Value.Date.ToShortDateString()));
        case ProductState.Expired:
        case ProductState.Activated:
        case ProductState.Trial:
          return;
        default:
          throw new InvalidOperationException(string.Format("Unexpected state '{0}' of product 'Devart SSIS Data Flow Components for {1}'.", m_licenseManager.GetState(), Helper.ProductCodename()));
      }
    }

    /// <summary>
    /// Loads the connection manager state from the XML element using the informational events interface.
    /// </summary>
    /// <para>Remarks</para>
    /// <para>The DCM implements the saving and loading of the connection information through the standard <see cref="Microsoft.SqlServer.Dts.Runtime.IDTSComponentPersist"/> (.NET interface) interface. The <see cref="Devart.SSIS.SqlShim.CommonConnectionManager.SaveToXML(System.Xml.XmlDocument, IDTSInfoEvents)">Devart.SSIS.SqlShim.CommonConnectionManager.SaveToXML</see> and <see cref="Devart.SSIS.SqlShim.CommonConnectionManager.LoadFromXML(System.Xml.XmlElement, IDTSInfoEvents)">Devart.SSIS.SqlShim.CommonConnectionManager.LoadFromXML</see> methods are implemented by a connection manager to save and load the connection manager state from XML elements.</para>
    /// <param name="root"><see cref="System.Xml.XmlElement">XmlElement</see> to use when loading connection manager settings.</param>
    /// <param name="infoEvents">The informational events interface used to collect events raised by the connection manager during package execution.</param>
    /// <exception cref="System.Exception">Persisted element is not of type {<see cref="PersistElementName">PersistElementName</see>}.</exception>
    public void LoadFromXML(XmlElement root, IDTSInfoEvents infoEvents)
    {
      // Guards against loading XML written by a different connection manager type; the check is a
      // plain, case-sensitive name comparison.
      if (root.Name != PersistElementName)
        throw new System.Exception(string.Format("Persisted element is not of type {0}.", PersistElementName));

      // A missing ConnectionString element leaves the current settings unchanged instead of
      // clearing them.
      XmlNode cn = root.SelectSingleNode(m_ConnectionStringXmlTag);
      if (cn != null)
        ConnectionString = cn.InnerText;

      // Must come after the connection string assignment, since that assignment resets the builder
      // and would otherwise wipe the loaded secrets.
      LoadSecurityInfoFromXml(root);
    }

    /// <summary>
    /// Saves the connection manager state to the XML document.
    /// </summary>
    /// <para>Remarks</para>
    /// <para>The DCM implements the saving and loading of the connection information through the standard <see cref="Microsoft.SqlServer.Dts.Runtime.IDTSComponentPersist"/> (.NET interface) interface. The <see cref="Devart.SSIS.SqlShim.CommonConnectionManager.SaveToXML(System.Xml.XmlDocument, IDTSInfoEvents)">Devart.SSIS.SqlShim.CommonConnectionManager.SaveToXML</see> and <see cref="Devart.SSIS.SqlShim.CommonConnectionManager.LoadFromXML(System.Xml.XmlElement, IDTSInfoEvents)">Devart.SSIS.SqlShim.CommonConnectionManager.LoadFromXML</see> methods are implemented by a connection manager to save and load the connection manager state from XML elements.</para>
    /// <param name="doc"><see cref="System.Xml.XmlDocument">XmlDocument</see> to save connection manager settings to.</param>
    /// <param name="infoEvents">The informational events interface used to collect events raised by the connection manager during package execution.</param>
    public void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents)
    {
      // The root uses PersistElementName so LoadFromXML accepts it; the ConnectionString element
      // is written first and the sensitive elements after it.
      XmlElement root = doc.CreateElement(string.Empty, PersistElementName, string.Empty);

      XmlNode cn = doc.CreateNode(XmlNodeType.Element, m_ConnectionStringXmlTag, string.Empty);
      // Uses the display getter, so what is saved here is whatever GetConnectionString returns;
      // secrets are written separately by SaveSecurityInfoToXml.
      cn.InnerText = ConnectionString;

      root.AppendChild(cn);

      SaveSecurityInfoToXml(doc, root);

      doc.AppendChild(root);
    }

    /// <summary>
    /// Creates an element with the specified nodeName with sensitive connection info.
    /// </summary>
    /// <para>Remarks</para>
    /// <para> It is used in SaveSecurityInfoToXml method.</para>
    /// <param name="doc">The XmlDocument to use.</param>
    /// <param name="nodeName">The node name.</param>
    /// <param name="text">The node text.</param>
    /// <returns></returns>
    protected XmlNode CreateSecurityXmlNode(XmlDocument doc, string nodeName, string text)
    {
      // The attribute value "1" marks the element as sensitive for the SSIS package protection
      // handling.
      XmlAttribute attr = doc.CreateAttribute("Sensitive");
      attr.Value = "1";

      XmlNode node = doc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
      node.Attributes.Append(attr);
      node.InnerText = text;

      return node;
    }

    /// <summary>
    /// Enable TLS 1.2. 
    /// </summary>
    /// <para>Remarks</para>
    /// <para>It needs in cases if a host accepts only such secure connections</para>
    protected void EnableTls12()
    {
      try
      {
        // Adds Tls12 to the existing protocol flags instead of replacing them; any exception, such
        // as an unsupported value, is swallowed and the setting stays as it was.
        System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls12;
      }
      catch
      { }
    }

    /// <summary>
    /// Enable TLS 1.1 and TLS 1.2.
    /// </summary>
    /// <para>Remarks</para>
    /// <para>It needs in cases if a host accepts only such secure connections</para>
    protected void EnableTls11And12()
    {
      try
      {
        // Builds Tls, Tls11 and Tls12 together and assigns the result, replacing rather than
        // adding to the current flags; failures are swallowed so construction never fails here.
        var secProtocol = System.Net.SecurityProtocolType.Tls;
        secProtocol |= System.Net.SecurityProtocolType.Tls11;
        secProtocol |= System.Net.SecurityProtocolType.Tls12;
        System.Net.ServicePointManager.SecurityProtocol = secProtocol;
      }
      catch
      { }
    }
  }
}
