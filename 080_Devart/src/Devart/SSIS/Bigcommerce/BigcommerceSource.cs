/*
 * Defines the Bigcommerce source component for SSIS data flows by supplying the settings its base
 * source component asks for. These are the designer attribute text, the connection manager name,
 * type and description, a default batch of 1000 rows, and the shared Bigcommerce helper.
 * CreateCommand returns the base command cast to BigcommerceCommand.
 */
using System;
using System.Data;
using System.Linq;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using Microsoft.SqlServer.Dts.Design;
using Microsoft.SqlServer.Dts.Runtime;
using System.Resources;
using System.Xml.Serialization;
using System.Transactions;
using Devart.Data.Bigcommerce;

namespace Devart.SSIS.Bigcommerce
{
  [DtsPipelineComponent(DisplayName = ComponentDisplayName, ComponentType = ComponentType.SourceAdapter,
      Description = ComponentDescription, LocalizationType = typeof(Devart.SSIS.Bigcommerce.BigcommerceSource),
    UITypeName = ComponentUITypeName, IconResource = ComponentIconResource, CurrentVersion = 0)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class BigcommerceSource : Devart.SSIS.SqlShim.SourceComponent
  {
    #region DTSComponent attribute strings
    internal const string ComponentDisplayName = "Devart BigCommerce Source";
    internal const string ComponentDescription = "Extracts data from the BigCommerce.";
    internal const string ComponentIconResource = "Devart.SSIS.Bigcommerce.Images.Source.ico";
    /// <summary>
    /// The designer UI class is loaded by this assembly-qualified name, so it must match the design
    /// assembly's name, version and public key token.
    /// </summary>
    internal const string ComponentUITypeName = "Devart.SSIS.Common.Design.CrmSourceComponentUI, Devart.SSIS.Bigcommerce.140, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701";
    #endregion

    protected override int DefaultBatchSize
    {
      get
      {
        return 1000;
      }
    }

    #region Common properties
    protected override string ConnectionName
    {
      get { return "BigCommerceConnectionManager"; }
    }

    protected override string ConnectionType
    {
      get { return "DevartBigCommerce"; }
    }

    protected override string ConnectionDescription
    {
      get { return "Devart Connection Manager for BigCommerce connections"; }
    }

    protected override IDbCommand CreateCommand(IDbConnection connection, string sql)
    {
      // The cast throws InvalidCastException if the base creates a command of another type.
      return (BigcommerceCommand)base.CreateCommand(connection, sql);
    }

    #endregion 
    internal override Common.ComponentBase Helper
    {
      // Every instance shares the one BigcommerceSsisHelper.Instance.
      get { return Devart.SSIS.Bigcommerce.BigcommerceSsisHelper.Instance; }
    }
  }
}
