/*
 * Supplies the per-provider details that the shared SSIS component code asks for: captions,
 * provider factory, icons, editors, and the handling of secret connection-string keys. The
 * constructor is private, so the single instance is reached through the static Instance field.
 * MagentoConnectionManager returns it as its Helper and calls ApplyConnectionOptions when it
 * builds its returned connection string.
 */
using System.Data.Common;
using System.Reflection;
using System.Drawing;
using Devart.Data.Magento;
using Devart.SSIS.Common;
using Devart.SSIS.Common.Design;

namespace Devart.SSIS.Magento
{
  class MagentoHelper : ComponentBase
  {
    #region Constructors

    private MagentoHelper()
        : base()
    {
    }
    #endregion Constructors

    #region Base overrides
    public override string GetEditorCaption()
    {
      // The caption, description and contact text are taken from MagentoConnectionManager's
      // constants, so they stay in step with the registered connection.
      return MagentoConnectionManager.ConnectionManagerName;
    }

    public override string GetComponentDescription()
    {
      return MagentoConnectionManager.ConnectionTypeName;
    }

    public override string GetContactInfo()
    {
      return MagentoConnectionManager.DisplayNameText;
    }

    public override DbProviderFactory GetProviderFactory()
    {
      return MagentoProviderFactory.Instance;
    }

    public override void ApplyConnectionOptions(DbConnectionStringBuilder builder, bool forRuntime)
    {
      // Throws InvalidCastException for any builder that is not a MagentoConnectionStringBuilder.
      MagentoConnectionStringBuilder csb = (MagentoConnectionStringBuilder)builder;

      // All three secret keys go through MaskOrClearKey with the same forRuntime flag; the
      // connection manager passes false.
      MaskOrClearKey("API Key", csb, forRuntime);
      MaskOrClearKey(PasswordProperty, csb, forRuntime);
      MaskOrClearKey("Proxy Password", csb, forRuntime);
    }

    public override void ApplyConnectionManagerSettings(Microsoft.SqlServer.Dts.Runtime.ConnectionManager connection, DbConnectionStringBuilder builder)
    {
        // The connection manager's property is named "APIKey" but the builder key is "API Key", so
        // the source and target names differ here.
        CopyPropertyToBuilder(connection, builder, MagentoConnectionManager.ApiKeyXmlName, "API Key");
        CopyPropertyToBuilder(connection, builder, PasswordProperty, PasswordProperty);
    }

    // 090's design helper (Devart.SSIS.Magento.Design) is in no file: the base control edits the connection.
    public override Devart.SSIS.Common.Design.ConnectionControlBase CreateConfigurationForm()
    {
      return new Devart.SSIS.Common.Design.ConnectionControlBase(this);
    }

    public override string GetConnectionLabel()
    {
      return "Magento";
    }

    public override System.Drawing.Icon GetLargeIcon()
    {
      Assembly assembly = Assembly.GetExecutingAssembly();
      // Each call loads a new Icon from an embedded resource; a wrong resource name yields a null
      // stream, and the Icon constructor then throws.
      return new Icon(assembly.GetManifestResourceStream(MagentoConnectionManager.IconResourceName));
    }

    public override System.Drawing.Icon GetSmallIcon()
    {
      Assembly assembly = Assembly.GetExecutingAssembly();
      return new Icon(assembly.GetManifestResourceStream("Devart.SSIS.Magento.Images.Source.ico"));
    }

    public override System.Drawing.Icon GetDisabledIcon()
    {
      Assembly assembly = Assembly.GetExecutingAssembly();
      return new Icon(assembly.GetManifestResourceStream("Devart.SSIS.Magento.Images.Lookup.ico"));
    }
    #endregion Base overrides

    #region Other
    public override string GetComponentClassName()
    {
      return "SSISMagento";
    }

    // do not localize this value
    public override string GetComponentCategory()
    {
      return "{9D5E1008-8E88-4a8d-B1B0-F384CBBEE600}";
    }

    // The data-flow members, as 080's DataFlowComponentBase gives them (its query wizard is in no file).
    public override int GetCommandTimeout() => 30;
    /// <summary>
    /// Commands come from the same factory that GetProviderFactory returns.
    /// </summary>
    public override DbCommand CreateCommand3() => GetProviderFactory().CreateCommand();
    /// <summary>
    /// Delegates to SsisHelpers.ReadColumnSchema, with the row moved to the first argument.
    /// </summary>
    public override void GetColumnMetadata(out string name, out Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType dataType, out int length, out int precision, out int scale, out int codePage, System.Data.DataRow row) => Devart.SSIS.SqlShim.SsisHelpers.ReadColumnSchema(row, out name, out dataType, out length, out precision, out scale, out codePage);
    /// <summary>
    /// Every argument is ignored, and a new SelectStatementDialog is returned.
    /// </summary>
    public override Devart.SSIS.Common.Design.SelectStatementDialog CreateEditor(System.IServiceProvider provider, Microsoft.SqlServer.Dts.Pipeline.Wrapper.IDTSComponentMetaData100 metaData, Microsoft.SqlServer.Dts.Runtime.Variables variables, Microsoft.SqlServer.Dts.Runtime.Connections connections, bool readOnly) => new Devart.SSIS.Common.Design.SelectStatementDialog();
    #endregion

    #region Static fields

    /// <summary>
    /// Created once when the type is initialized; because the constructor is private, this field is
    /// the way to obtain an instance.
    /// </summary>
    public static MagentoHelper Instance = new MagentoHelper();
    #endregion Static fields
  }
}
