/*
 * Supplies the provider-specific details the shared component base asks for: captions, class name,
 * category id, embedded icons, the provider factory and the handling of credential keys. A single
 * static instance is exposed, and the private constructor prevents other instances being created
 * from outside. The data-flow members return a fixed command timeout of 30, commands from the
 * provider factory, column metadata read from a schema row, and a plain select-statement dialog.
 */
using System.Data.Common;
using System.Drawing;
using System.Reflection;
using Microsoft.SqlServer.Dts.Runtime;
using Devart.SSIS.Common.Design;
using Devart.Common;
using Devart.Data.Marketo;
using Devart.SSIS.SqlShim;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using ConnectionManager = Microsoft.SqlServer.Dts.Runtime.ConnectionManager;

namespace Devart.SSIS.Marketo
{
  internal class MarketoComponentInfo : Common.ComponentBase
  {
    private MarketoComponentInfo()
    {
    }

    public override string GetEditorCaption()
    {
      return "MarketoConnectionManager";
    }

    public override string GetComponentDescription()
    {
      return "DevartMarketo";
    }

    public override string GetContactInfo()
    {
      return "Devart Marketo Connection Marketo";
    }

    public override DbProviderFactory GetProviderFactory()
    {
      return MarketoProviderFactory.Instance;
    }

    public override void ApplyConnectionOptions(DbConnectionStringBuilder sbld, bool forParser)
    {
      // The cast throws if the builder is not this provider's builder. forParser is passed on
      // unchanged for each of the two credential keys and the proxy password.
      MarketoConnectionStringBuilder scsb = (MarketoConnectionStringBuilder)sbld;

      MaskOrClearKey("Client Id", scsb, forParser);
      MaskOrClearKey("Client Secret", scsb, forParser);
      MaskOrClearKey("Proxy Password", scsb, forParser);
    }

    public override void ApplyConnectionManagerSettings(ConnectionManager cm, DbConnectionStringBuilder sbld)
    {
      // Copies each credential from the connection manager into the builder, pairing the property
      // name with its display name.
      var cpName = "ClientId";
      var cpUIName = "Client Id";
      CopyPropertyToBuilder(cm, sbld, cpName, cpUIName);

      cpName = "ClientSecret";
      cpUIName = "Client Secret";

      CopyPropertyToBuilder(cm, sbld, cpName, cpUIName);
    }

    // 093's Marketo design helper is in no file: the base control edits the connection.
    public override Common.Design.ConnectionControlBase CreateConfigurationForm()
    {
      return new Common.Design.ConnectionControlBase(this);
    }

    public override string GetConnectionLabel()
    {
      return "Marketo";
    }

    public override Icon GetLargeIcon()
    {
      // Icons are read from embedded resources of the running assembly; a missing resource name
      // yields a null stream, and the Icon constructor then throws.
      return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Marketo.Images.ConnectionManager.ico"));
    }

    public override Icon GetSmallIcon()
    {
      return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Marketo.Images.Source.ico"));
    }

    public override Icon GetDisabledIcon()
    {
      return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Marketo.Images.Lookup.ico"));
    }

    public override string GetComponentClassName()
    {
      return "SSISMarketo";
    }
    
    public override string GetComponentCategory()
    {
      return "{CB09CFAE-E780-45DC-AF47-932EF9F9F10E}";
    }

    // The data-flow members, as 080's DataFlowComponentBase gives them (its query wizard is in no file).
    public override int GetCommandTimeout() => 30;
    public override DbCommand CreateCommand3() => GetProviderFactory().CreateCommand();
    public override void GetColumnMetadata(out string name, out DataType dataType, out int length, out int precision, out int scale, out int codePage, System.Data.DataRow row) => SsisHelpers.ReadColumnSchema(row, out name, out dataType, out length, out precision, out scale, out codePage);
    public override SelectStatementDialog CreateEditor(System.IServiceProvider provider, IDTSComponentMetaData100 metaData, Variables variables, Connections connections, bool readOnly) => new SelectStatementDialog();

    /// <summary>
    /// Created during type initialization; MarketoConnectionManager.Helper returns this one object.
    /// </summary>
    public static MarketoComponentInfo Instance = new MarketoComponentInfo();
  }
}
