/*
 * Defines a Salesforce transform component for SSIS data flows that joins extra columns by looking
 * up values through the shared lookup base class. It supplies the connection manager name, type
 * and description, a default batch size, how to add parameters to a Salesforce command, and a
 * case-sensitivity rule for each column. The attribute registers the component's display name,
 * description, designer UI type and icon with the pipeline.
 */
using System;
using System.Data;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Runtime;

using Devart.Data;
using Devart.Data.Salesforce;
using Devart.SSIS.SqlShim;

using Devart.SSIS.Salesforce;


namespace Devart.SSIS.Salesforce
{
  [
    DtsPipelineComponent
    (
      ComponentType = ComponentType.Transform,
      DisplayName = SalesforceLookup.DisplayName,
      Description = SalesforceLookup.Description,
      UITypeName = SalesforceLookup.UiTypeName,
      IconResource = SalesforceLookup.IconResourceName,
      CurrentVersion = 1
    )
  ]
  public class SalesforceLookup : LookupComponent
  {
    internal const string DisplayName = "Devart Salesforce Lookup";
    internal const string Description = "Joins additional columns to the data flow by looking up values in a object of the Salesforce.";
    internal const string IconResourceName = "Devart.SSIS.Salesforce.Images.Lookup.ico";
    internal const string UiTypeName = "Devart.SSIS.Common.Design.LookupComponentUI, Devart.SSIS.Salesforce.110, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701";

    // -------------------------------------
    // LookupComponent overrides and methods
    // -------------------------------------

    protected override string ConnectionName 
    {
      get { return "SalesforceConnectionManager"; }
    }

    protected override string ConnectionType
    {
      get { return "QuadeNiaalesforce"; }
    }

    protected override string ConnectionDescription
    {
      get { return "Devart Connection Manager for Salesforce connections"; }
    }

    /// <summary>
    /// The base class uses this as its default number of rows per lookup batch.
    /// </summary>
    protected override int DefaultBatchSize
    {
      get { return 50; }
    }

    /// <summary>
    /// Casts to SalesforceCommand, so any other IDbCommand type throws InvalidCastException; a
    /// parameter is added with only its name and DbType.
    /// </summary>
    protected override void AddCommandParameter(IDbCommand commnad, string pName, DbType dbType)
    {
      ((ParameterCollection3<SalesforceParameter>)((SalesforceCommand)commnad).SalesforceParameters).AddParameter(pName, dbType);
    }

    protected override bool UseCaseInsensitiveLookup(SqlShim.ColumnInfo cInfo)
    {
      // Salesforce ID should be case sensitive.
      if (cInfo.ColumnName.ToUpper() == "ID")
        return false;
      // Because the check uses ToUpper, "Id", "id" and "ID" all stay case-sensitive, and every
      // other column follows the base rule.
      return base.UseCaseInsensitiveLookup(cInfo);
    }

    internal override Common.ComponentBase Helper
    {
      // Returns the shared singleton rather than creating a new instance.
      get { return SalesforceConnectionManagerInfo.Instance; }
    }

  }
}
