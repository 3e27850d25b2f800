/*
 * Adds a MailChimp lookup transform to SSIS data flows, built on the shared LookupComponent base.
 * The class supplies only the MailChimp-specific pieces. These are the connection manager name and
 * type, a batch size, how a lookup parameter is added to a command, and the helper object the base
 * works with.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Data;
using Devart.Common;
using Devart.SSIS.Common;
using Devart.SSIS.SqlShim;
using LookupComponent = Devart.SSIS.SqlShim.LookupComponent;
using Devart.Data.MailChimp;
using Microsoft.SqlServer.Dts.Pipeline;

namespace Devart.SSIS.MailChimp
{
  /// <summary>
  /// Represents an MailChimpLookup.
  /// </summary>
  [DtsPipelineComponent(ComponentType = ComponentType.Transform
    , DisplayName = MailChimpLookup.ComponentDisplayName
    , Description = MailChimpLookup.ComponentDescription
    , IconResource = MailChimpLookup.IconResourceName
    , UITypeName = MailChimpLookup.UiTypeName
    , CurrentVersion = 1
    )]
  public class MailChimpLookup : LookupComponent
  {
    /// <summary>
    /// These are constants so the DtsPipelineComponent attribute above can use them, since
    /// attribute arguments must be compile-time values.
    /// </summary>
    internal const string ComponentDisplayName = "Devart MailChimp Lookup";
    internal const string ComponentDescription = "Joins additional columns to the data flow by looking up values in a object of the MailChimp.";
    internal const string IconResourceName = "Devart.SSIS.MailChimp.Images.Lookup.ico";
    internal const string UiTypeName = "Devart.SSIS.Common.Design.LookupComponentUI, Devart.SSIS.MailChimp.100, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701";

    protected override string ConnectionName { get { return "MailChimpConnectionManager"; } }
    /// <summary>
    /// Identifies the kind of connection manager the component works with, alongside the name
    /// above.
    /// </summary>
    protected override string ConnectionType { get { return "DevartMailChimp"; } }

    protected override string ConnectionDescription
    {
      get { return "Devart Connection Manager for MailChimp connections"; }
    }

    protected override int DefaultBatchSize
    {
      // A batch size of 1 is returned as the base class default.
      get { return 1; }
    }

    /// <summary>
    /// The cast requires the command to be a MailChimpCommand; any other IDbCommand throws
    /// InvalidCastException.
    /// </summary>
    protected override void AddCommandParameter(IDbCommand commnad, string pName, DbType dbType)
    {
      ((MailChimpCommand)commnad).GetParameterCollection().AddParameter(pName, dbType);
    }
    internal override ComponentBase Helper
    {
      // Returns the shared MailChimpConnectionManager2.Instance rather than a new object for each
      // component.
      get { return MailChimpConnectionManager2.Instance; }
    }
  }
}
