using System;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Reflection;
using Devart.Data.MailChimp;
using Devart.SSIS.Common;
using Devart.SSIS.Common.Design;
using Devart.SSIS.SqlShim;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using DataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType;

namespace Devart.SSIS.MailChimp
{
  /// <summary>
  /// The MailChimp components' helper, which 091's connection manager and lookup name and no file holds, on 080's
  /// ComponentBase as the other providers' helpers are: the manager's names, the provider's factory, and the API key
  /// kept out of the connection string.
  /// </summary>
  internal class MailChimpConnectionManager2 : ComponentBase
  {
    public static MailChimpConnectionManager2 Instance = new MailChimpConnectionManager2();

    private MailChimpConnectionManager2()
    {
    }

    public override string GetEditorCaption() => MailChimpConnectionManager.ConnectionManagerName;
    public override string GetComponentDescription() => MailChimpConnectionManager.ConnectionTypeName;
    public override string GetContactInfo() => MailChimpConnectionManager.ConnectionDisplayName;
    public override DbProviderFactory GetProviderFactory() => MailChimpProviderFactory.Instance;
    public override string GetConnectionLabel() => "MailChimp";
    public override string GetComponentClassName() => "SSISMailChimp";
    // The trial key's product id; no file names MailChimp's, so this one is the component's own.
    public override string GetComponentCategory() => "{0CC6132D-8FCB-4972-9267-5E236563AF4C}";

    public override void ApplyConnectionOptions(DbConnectionStringBuilder builder, bool mask)
    {
      MaskOrClearKey("API Key", builder, mask);
      MaskOrClearKey("Proxy Password", builder, mask);
    }

    public override void ApplyConnectionManagerSettings(ConnectionManager connectionManager, DbConnectionStringBuilder builder)
    {
      CopyPropertyToBuilder(connectionManager, builder, "APIKey", "API Key");
    }

    public override ConnectionControlBase CreateConfigurationForm() => new ConnectionControlBase(this);
    public override int GetCommandTimeout() => 30;
    public override DbCommand CreateCommand3() => GetProviderFactory().CreateCommand();
    public override void GetColumnMetadata(out string name, out DataType dataType, out int length, out int precision, out int scale, out int codePage, DataRow row) => SsisHelpers.ReadColumnSchema(row, out name, out dataType, out length, out precision, out scale, out codePage);
    public override SelectStatementDialog CreateEditor(IServiceProvider provider, IDTSComponentMetaData100 metaData, Variables variables, Connections connections, bool readOnly) => new SelectStatementDialog();
    public override Icon GetLargeIcon() => Load("ConnectionManager");
    public override Icon GetSmallIcon() => Load("Source");
    public override Icon GetDisabledIcon() => Load("Lookup");

    static Icon Load(string name) => new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.MailChimp.Images." + name + ".ico"));
  }
}
