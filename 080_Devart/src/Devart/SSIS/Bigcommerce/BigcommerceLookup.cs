/*
 * Registers a BigCommerce lookup transform for the SSIS data flow. It fills in the shared
 * LookupComponent with the connection manager's name, type and description, a default batch size
 * of 1, how command parameters are added, and which helper to use.
 */
using System;
using System.Data;

using Microsoft.SqlServer.Dts.Pipeline;

using Devart.SSIS.SqlShim;
using LookupComponent = Devart.SSIS.SqlShim.LookupComponent;
using Devart.SSIS.Common;
using Devart.Data.Bigcommerce;

namespace Devart.SSIS.Bigcommerce
{
  /// <summary>
  /// The attribute reads the constants below to give the designer its display name, description and
  /// icon resource. It also gets the assembly-qualified type name of the editor UI from them.
  /// </summary>
  [DtsPipelineComponent(ComponentType = ComponentType.Transform,
     DisplayName = BigcommerceLookup.DisplayName,
     Description = BigcommerceLookup.Description,
     UITypeName = BigcommerceLookup.UITypeName,
     IconResource = BigcommerceLookup.IconResourcePath,
     CurrentVersion = 1)]
  public class BigcommerceLookup : LookupComponent
  {
    internal const string DisplayName = "Devart BigCommerce Lookup";
    internal const string Description = "Joins additional columns to the data flow by looking up values in a object of the BigCommerce.";
    internal const string IconResourcePath = "Devart.SSIS.Bigcommerce.Images.Lookup.ico";
    internal const string UITypeName = "Devart.SSIS.Common.Design.LookupComponentUI, Devart.SSIS.Bigcommerce.140, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701";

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

    protected override int DefaultBatchSize
    {
        get { return 1; }
    }

    /// <summary>
    /// Works only with a BigcommerceCommand; any other IDbCommand makes the cast throw
    /// InvalidCastException.
    /// </summary>
    protected override void AddCommandParameter(IDbCommand commnad, string pName, DbType dbType)
    {
      ((BigcommerceCommand)commnad).GetParameterCollection().AddParameter(pName, dbType);
    }

    internal override ComponentBase Helper
    {
      get { return BigcommerceSsisHelper.Instance; }
    }
  }
}
