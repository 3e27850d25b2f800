namespace Devart.SSIS.Salesforce
{
  using System.Data.Common;
  using System.Drawing;
  using System.Reflection;
  using Devart.Data.Salesforce;

  using Microsoft.SqlServer.Dts.Runtime;
  using Devart.SSIS.Common;
  using Devart.SSIS.Common.Design;
  using Devart.SSIS.SqlShim;

  /// <summary>
  /// Controls the actual mechanisms.
  /// </summary>
  internal class SalesforceConnectionManagerInfo : ComponentBase
  {
    /// <summary>
    /// Shared singleton. The private constructor means this field is the only instance.
    /// </summary>
    public static SalesforceConnectionManagerInfo Instance = new SalesforceConnectionManagerInfo();

    private SalesforceConnectionManagerInfo() { }

    /// <summary>
    /// Gets the connection manager type.
    /// </summary>
    public override string GetEditorCaption() { return "SalesforceConnectionManager"; }

    /// <summary>
    /// Gets the provider identifier.
    /// </summary>
    public override string GetComponentDescription() { return "QuadeNiaalesforce"; }

    /// <summary>
    /// Gets the display name of the connection manager.
    /// </summary>
    public override string GetContactInfo() { return "Devart Salesforce Connection Manager"; }

    public override bool SupportsPreview() { return true; }

    /// <summary>
    /// Retrives a SalesForce Provider Factory.
    /// </summary>
    public override DbProviderFactory GetProviderFactory() { return SalesforceProviderFactory.Instance; }

    /// <summary>
    /// For a Salesforce command, bulk mode switches IncludeDeleted on or off. The cast throws if
    /// cmd is another type.
    /// </summary>
    public void ApplyBulkMode(DbCommand cmd, bool set)
    {
      ((SalesforceCommand)cmd).IncludeDeleted = set;
    }

    /// <summary>
    /// The builder must be a SalesforceConnectionStringBuilder. BuildConnectionString supplies one
    /// because ProviderFactory is SalesforceFactory.
    /// </summary>
    public override void ApplyConnectionOptions(DbConnectionStringBuilder builder, bool isPasswordMasked)
    {
      SalesforceConnectionStringBuilder csb = (SalesforceConnectionStringBuilder)builder;
      MaskOrClearKey(PasswordProperty, csb, isPasswordMasked);
      MaskOrClearKey("Security Token", csb, isPasswordMasked);
      MaskOrClearKey("Proxy Password", csb, isPasswordMasked);
      MaskOrClearKey("Client Id", csb, isPasswordMasked);
      MaskOrClearKey("Client Secret", csb, isPasswordMasked);
      MaskOrClearKey("Refresh Token", csb, isPasswordMasked);
      MaskOrClearKey("Proxy Password", csb, isPasswordMasked);
    }

    /// <summary>
    /// Restores the secret values that MaskSecrets blanks, taking them from the runtime manager's
    /// full connection string.
    /// </summary>
    public override void ApplyConnectionManagerSettings(ConnectionManager connection, DbConnectionStringBuilder cb)
    {
      SalesforceConnectionStringBuilder csb = new SalesforceConnectionStringBuilder(((SalesforceConnectionManager)connection.InnerObject).GetBuilderConnectionString());
      CopyKeyToBuilder(csb, cb, PasswordProperty);
      CopyKeyToBuilder(csb, cb, "Security Token");
      CopyKeyToBuilder(csb, cb, "Proxy Password");
      CopyKeyToBuilder(csb, cb, "Client Id");
      CopyKeyToBuilder(csb, cb, "Client Secret");
      CopyKeyToBuilder(csb, cb, "Refresh Token");
    }

    // 103's designer stands on a DesignerProvider that no file holds: the base control edits the connection.
    public override ConnectionControlBase CreateConfigurationForm()
    {
      return new ConnectionControlBase(this);
    }

    // The data-flow members, as 080's DataFlowComponentBase gives them (its query wizard is in no file).
    public override int GetCommandTimeout() => 30;
    public override DbCommand CreateCommand3() => GetProviderFactory().CreateCommand();
    public override void GetColumnMetadata(out string name, out Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType dataType, out int length, out int precision, out int scale, out int codePage, System.Data.DataRow row) => SsisHelpers.ReadColumnSchema(row, out name, out dataType, out length, out precision, out scale, out codePage);
    public override SelectStatementDialog CreateEditor(System.IServiceProvider provider, Microsoft.SqlServer.Dts.Pipeline.Wrapper.IDTSComponentMetaData100 metaData, Variables variables, Connections connections, bool readOnly) => new SelectStatementDialog();

    /// <summary>
    /// Gets the short name of the provider.
    /// </summary>
    public override string GetConnectionLabel() { return "Salesforce"; }

    /// <summary>
    /// Gets the icon for the Connection Manager.
    /// </summary>
    /// <returns> The icon. </returns>
    public override Icon GetLargeIcon()
    {
      // The resource name must match the embedded resource path exactly. If it does not, the
      // stream is null and constructing the Icon fails.
      return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Salesforce.Images.ConnectionManager.ico"));
    }

    /// <summary>
    /// Gets the icon for the source.
    /// </summary>
    /// <returns>The icon. </returns>
    public override Icon GetSmallIcon()
    {
      return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Salesforce.Images.Source.ico"));
    }

    /// <summary>
    /// Gets the icon for the Lookup.
    /// </summary>
    /// <returns>The icon.</returns>
    public override Icon GetDisabledIcon()
    {
      return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Salesforce.Images.Lookup.ico"));
    }

    /// <summary>
    /// Gets the component name.
    /// </summary>
    public override string GetComponentClassName() { return "SSISSalesforce"; }

    /// <summary>
    /// Gets the class identifier of the component.
    /// </summary>
    public override string GetComponentCategory()
    {
      // The class identifier string is reported to SSIS, so it must stay unchanged for existing
      // packages.
      return "{4129FED3-A6FD-4fc4-AA91-C54F738DA7F8}";
    }
  }
}
