namespace Devart.SSIS.Salesforce
{
  using System.Data.Common;
  using System.Drawing;
  using System.Reflection;
  using Devart.Data.Salesforce;

  using Microsoft.SqlServer.Dts.Runtime;
  using Devart.SSIS.Common;
  using Devart.SSIS.Common.Design;
  using Devart.SSIS.Salesforce.Design;

  /// <summary>
  /// Controls the actual mechanisms.
  /// </summary>
  internal class SalesforceConnectionManagerInfo : ConnectionManagerBase2
  {
    /// <summary>
    /// Shared singleton. The private constructor means this field is the only instance.
    /// </summary>
    public static SalesforceConnectionManagerInfo Instance = new SalesforceConnectionManagerInfo();

    private SalesforceConnectionManagerInfo() { }

    /// <summary>
    /// Gets the connection manager type.
    /// </summary>
    public override string ConnectionManagerType
    {
      get { return "SalesforceConnectionManager"; }
    }

    /// <summary>
    /// Gets the provider identifier.
    /// </summary>
    public override string ProviderId
    {
      get { return "QuadeNiaalesforce"; }
    }

    /// <summary>
    /// Gets the display name of the connection manager.
    /// </summary>
    public override string DisplayName
    {
      get { return "Devart Salesforce Connection Manager"; }
    }

    public override bool IsCloudSource
    {
      get { return true; }
    }

    /// <summary>
    /// Retrives a SalesForce Provider Factory.
    /// </summary>
    public override DbProviderFactory ProviderFactory
    {
      get { return SalesforceFactory.Instance; }
    }

    /// <summary>
    /// For a Salesforce command, bulk mode switches IncludeDeleted on or off. The cast throws if
    /// cmd is another type.
    /// </summary>
    public override void ApplyBulkMode(DbCommand cmd, bool set)
    {
      ((SalesforceCommand)cmd).IncludeDeleted = set;
    }

    /// <summary>
    /// The builder must be a SalesforceConnectionStringBuilder. BuildConnectionString supplies one
    /// because ProviderFactory is SalesforceFactory.
    /// </summary>
    public override void MaskSecrets(DbConnectionStringBuilder builder, bool isPasswordMasked)
    {
      SalesforceConnectionStringBuilder csb = (SalesforceConnectionStringBuilder)builder;
      MaskValue(ConnectionManagerBase3.Password, csb, isPasswordMasked);
      MaskValue("Security Token", csb, isPasswordMasked);
      MaskValue("Proxy Password", csb, isPasswordMasked);
      MaskValue("Client Id", csb, isPasswordMasked);
      MaskValue("Client Secret", csb, isPasswordMasked);
      MaskValue("Refresh Token", csb, isPasswordMasked);
      MaskValue("Proxy Password", csb, isPasswordMasked);
    }

    /// <summary>
    /// Restores the secret values that MaskSecrets blanks, taking them from the runtime manager's
    /// full connection string.
    /// </summary>
    public override void LoadFromConnectionManager(ConnectionManager connection, DbConnectionStringBuilder cb)
    {
      SalesforceConnectionStringBuilder csb = new SalesforceConnectionStringBuilder(((SalesforceConnectionManager)connection.InnerObject).GetConnectionStringFromBuilder());
      CopyConnectionValue(csb, cb, ConnectionManagerBase3.Password);
      CopyConnectionValue(csb, cb, "Security Token");
      CopyConnectionValue(csb, cb, "Proxy Password");
      CopyConnectionValue(csb, cb, "Client Id");
      CopyConnectionValue(csb, cb, "Client Secret");
      CopyConnectionValue(csb, cb, "Refresh Token");
    }

    public override DesignerProvider CreateDesigner()
    {
      return new SalesforceDesigner();
    }

    /// <summary>
    /// Gets the short name of the provider.
    /// </summary>
    public override string ShortName
    {
      get { return "Salesforce"; }
    }

    /// <summary>
    /// Gets the icon for the Connection Manager.
    /// </summary>
    /// <returns> The icon. </returns>
    public override Icon ConnectionManagerIcon()
    {
      // The resource name must match the embedded resource path exactly. If it does not, the
      // stream is null and constructing the Icon fails.
      return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Salesforce.Images.ConnectionManager.ico"));
    }

    /// <summary>
    /// Gets the icon for the source.
    /// </summary>
    /// <returns>The icon. </returns>
    public override Icon SourceIcon()
    {
      return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Salesforce.Images.Source.ico"));
    }

    /// <summary>
    /// Gets the icon for the Lookup.
    /// </summary>
    /// <returns>The icon.</returns>
    public override Icon LookupIcon()
    {
      return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Salesforce.Images.Lookup.ico"));
    }

    /// <summary>
    /// Gets the component name.
    /// </summary>
    public override string ComponentName
    {
      get { return "SSISSalesforce"; }
    }

    /// <summary>
    /// Gets the class identifier of the component.
    /// </summary>
    public override string ClassId
    {
      // The class identifier string is reported to SSIS, so it must stay unchanged for existing
      // packages.
      get { return "{4129FED3-A6FD-4fc4-AA91-C54F738DA7F8}"; }
    }
  }
}
