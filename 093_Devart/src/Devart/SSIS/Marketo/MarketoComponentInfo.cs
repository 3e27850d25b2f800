using System.Data.Common;
using System.Drawing;
using System.Reflection;
using Microsoft.SqlServer.Dts.Runtime;
using Devart.SSIS.Common.Design;
using Devart.Common;
using Devart.Data.Marketo;

namespace Devart.SSIS.Marketo
{
  internal class MarketoComponentInfo : Common.ComponentDescriptor
  {
    private MarketoComponentInfo()
    {
    }

    public override string ComponentClassName()
    {
      return "MarketoConnectionManager";
    }

    public override string EditorCaption()
    {
      return "DevartMarketo";
    }

    public override string DesignerTitle()
    {
      return "Devart Marketo Connection Marketo";
    }

    public override DbProviderFactory ProviderFactory()
    {
      return Devart.Data.Marketo.bf.a;
    }

    /// <summary>
    /// Masks the secrets in the given builder. Callers pass a copy so that the builder used for
    /// connecting keeps the real values.
    /// </summary>
    public override void ApplyConnectionOptions(DbConnectionStringBuilder sbld, bool forParser)
    {
      MarketoConnectionStringBuilder scsb = (MarketoConnectionStringBuilder)sbld;

      MaskSecretValue("Client Id", scsb, forParser);
      MaskSecretValue("Client Secret", scsb, forParser);
      // Proxy Password is masked as well, although this builder adds no keyword for it.
      MaskSecretValue("Proxy Password", scsb, forParser);
    }

    /// <summary>
    /// Copies only the id and secret, and the domain is not copied.
    /// </summary>
    public override void ApplyConnectionManagerProperties(ConnectionManager cm, DbConnectionStringBuilder sbld)
    {
      var cpName = "ClientId";
      var cpUIName = "Client Id";
      CopyConnectionManagerProperty(cm, sbld, cpName, cpUIName);

      cpName = "ClientSecret";
      cpUIName = "Client Secret";

      CopyConnectionManagerProperty(cm, sbld, cpName, cpUIName);
    }

    public override IComponentDesigner CreateDesignSettings()
    {
      return new Design.MarketoDesignHelper();
    }

    public override string ComponentCaption()
    {
      return "Marketo";
    }

    public override Icon LargeIcon()
    {
      return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Marketo.Images.ConnectionManager.ico"));
    }

    public override Icon SmallIcon()
    {
      return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Marketo.Images.Source.ico"));
    }

    public override Icon ToolboxIcon()
    {
      return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Marketo.Images.Lookup.ico"));
    }

    public override string DefaultComponentName()
    {
      return "SSISMarketo";
    }
    
    public override string ComponentTypeName()
    {
      // Fixed component identifier, which must stay constant for saved packages to keep resolving
      // to this component.
      return "{CB09CFAE-E780-45DC-AF47-932EF9F9F10E}";
    }

    public static MarketoComponentInfo Instance = new MarketoComponentInfo();
  }
}
