/*
 * Declares an SSIS transform component that fills in the Marketo-specific parts of a shared lookup
 * base: the connection manager name and type, a default batch size of one, how a typed parameter
 * is added to a command, and which component info object serves as its helper.
 */
using Microsoft.SqlServer.Dts.Pipeline;
using System;
using System.Data;
using System.Resources;
using System.Windows.Forms;

using Devart.Data.Marketo;
using Devart.SSIS.Common;

namespace Devart.SSIS.Marketo
{
  /// <summary>
  /// The attribute feeds the constants below to the pipeline as display name, description, icon and
  /// editor type.
  /// </summary>
  [DtsPipelineComponent(
    DisplayName = MarketoLookup.DisplayName,
    Description = MarketoLookup.Description,
    IconResource = MarketoLookup.IconResource,
    UITypeName = MarketoLookup.UITypeName,
    CurrentVersion = 1,
    ComponentType = ComponentType.Transform
  )]
  public class MarketoLookup : SqlShim.LookupComponent
  {
    internal const string DisplayName = "Devart Marketo Lookup";
    internal const string Description = "Joins additional columns to the data flow by looking up values in a object of the Marketo.";
    internal const string IconResource = "Devart.SSIS.Marketo.Images.Lookup.ico";
    internal const string UITypeName = "Devart.SSIS.Common.Design.LookupComponentUI, Devart.SSIS.Marketo.100, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701";

    protected override string ConnectionName { get { return "MarketoConnectionManager"; } }
    protected override string ConnectionType { get { return "DevartMarketo"; } }
    protected override string ConnectionDescription { get { return "Devart Connection Manager for Marketo connections"; } }
    protected override int DefaultBatchSize { get { return 1; } }

    /// <summary>
    /// The cast requires the base to pass a MarketoCommand; any other command type throws
    /// InvalidCastException.
    /// </summary>
    protected override void AddCommandParameter(System.Data.IDbCommand commnad, string pName, System.Data.DbType dbType)
    {
      ((MarketoCommand)commnad).GetParameterCollection().AddParameter(pName, dbType);
    }

    internal override Common.ComponentBase Helper
    {
      get { return Devart.SSIS.Marketo.MarketoComponentInfo.Instance; }
    }
  }
}
