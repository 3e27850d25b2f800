using System.Data.Common;
using System.Reflection;
using System.Drawing;
using Devart.Data.Magento;
using Devart.SSIS.Common;
using Devart.SSIS.Common.Design;

namespace Devart.SSIS.Magento
{
  /// <summary>
  /// Singleton holding product names, icons and secret handling for this provider.
  /// </summary>
  class MagentoHelper : ProviderComponentHelper
  {
    #region Constructors

    private MagentoHelper()
        : base()
    {
    }
    #endregion Constructors

    #region Base overrides
    public override string ConnectionManagerName()
    {
      return MagentoConnectionManager.ConnectionManagerName;
    }

    public override string ConnectionTypeName()
    {
      return MagentoConnectionManager.ConnectionTypeName;
    }

    public override string DisplayName()
    {
      return MagentoConnectionManager.DisplayNameText;
    }

    public override DbProviderFactory GetProviderFactory()
    {
      return MagentoProviderFactory.Instance;
    }

    /// <summary>
    /// Applies the sensitive-info setting to the API key, password and proxy password keywords; the
    /// argument must be a MagentoConnectionStringBuilder or the cast throws.
    /// </summary>
    public override void ApplySensitiveInfoSetting(DbConnectionStringBuilder builder, bool forRuntime)
    {
      MagentoConnectionStringBuilder csb = (MagentoConnectionStringBuilder)builder;

      Matcher("API Key", csb, forRuntime);
      Matcher(ComponentHelper.PasswordKeyword, csb, forRuntime);
      Matcher("Proxy Password", csb, forRuntime);
    }

    /// <summary>
    /// Maps the XML node names used by the connection manager to the builder keywords.
    /// </summary>
    public override void CopySecurityInfoFromPackage(Microsoft.SqlServer.Dts.Runtime.ConnectionManager connection, DbConnectionStringBuilder builder)
    {
        Matcher(connection, builder, MagentoConnectionManager.ApiKeyXmlName, "API Key");
        Matcher(connection, builder, ComponentHelper.PasswordKeyword, ComponentHelper.PasswordKeyword);
    }

    public override IConnectionFormsProvider CreateDesignHelper()
    {
      return new Devart.SSIS.Magento.Design.MagentoDesignHelper();
    }

    public override string ProductName()
    {
      return "Magento";
    }

    /// <summary>
    /// The resource name must match the embedded icon, or no stream is found.
    /// </summary>
    public override System.Drawing.Icon GetConnectionIcon()
    {
      Assembly assembly = Assembly.GetExecutingAssembly();
      return new Icon(assembly.GetManifestResourceStream(MagentoConnectionManager.IconResourceName));
    }

    public override System.Drawing.Icon GetSourceIcon()
    {
      Assembly assembly = Assembly.GetExecutingAssembly();
      return new Icon(assembly.GetManifestResourceStream("Devart.SSIS.Magento.Images.Source.ico"));
    }

    public override System.Drawing.Icon GetLookupIcon()
    {
      Assembly assembly = Assembly.GetExecutingAssembly();
      return new Icon(assembly.GetManifestResourceStream("Devart.SSIS.Magento.Images.Lookup.ico"));
    }
    #endregion Base overrides

    #region Other
    /// <summary>
    /// Also used as the product name inside licence error messages via ProductName; the prefix and
    /// class id identify the product and must stay fixed.
    /// </summary>
    public override string ProductPrefix()
    {
      return "SSISMagento";
    }

    // do not localize this value
    public override string ClassId()
    {
      return "{9D5E1008-8E88-4a8d-B1B0-F384CBBEE600}";
    }
    #endregion

    #region Static fields

    public static MagentoHelper Instance = new MagentoHelper();
    #endregion Static fields
  }
}
