/*
 * Plugs an ExactTarget lookup transform into the SSIS data flow by deriving from the shared
 * LookupComponent and overriding only the source-specific pieces: the connection manager name,
 * type and description, the default batch size, parameter creation and the helper object.
 */
using System.Data;
using System.Data.OleDb;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Devart.SSIS.Common.Design;
using Devart.SSIS.Common;
using Devart.SSIS.SqlShim;
using LookupComponent = Devart.SSIS.SqlShim.LookupComponent;
using Devart.Data.ExactTarget;

namespace Devart.SSIS.ExactTarget
{
	/// <summary>
	/// Attribute arguments must be compile-time values, which is why the display name, description,
	/// icon and UI type are kept as constants below.
	/// </summary>
	[DtsPipelineComponent(
		ComponentType = Microsoft.SqlServer.Dts.Pipeline.ComponentType.Transform,
		DisplayName = ExactTargetLookup.ComponentDisplayName,
		Description = ExactTargetLookup.ComponentDescription,
		UITypeName = ExactTargetLookup.UITypeName,
		IconResource = ExactTargetLookup.IconResourceName,
		CurrentVersion = 1)]
	public class ExactTargetLookup : LookupComponent
	{
    #region consts

    internal const string ComponentDisplayName = "Devart ExactTarget Lookup";
    internal const string ComponentDescription = "Joins additional columns to the data flow by looking up values in a object of the ExactTarget.";
    internal const string IconResourceName = "Devart.SSIS.ExactTarget.Images.Lookup.ico";
    /// <summary>
    /// Assembly-qualified type name that SSIS resolves to load the shared LookupComponentUI
    /// designer.
    /// </summary>
    internal const string UITypeName = "Devart.SSIS.Common.Design.LookupComponentUI, Devart.SSIS.ExactTarget.100, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701";

    #endregion

    protected override string ConnectionName
    {
      get 
      {
        return "ExactTargetConnectionManager";
      }
    }

    protected override string ConnectionType
    {
      get 
      {
        return "DevartExactTarget";
      }
    }

    protected override string ConnectionDescription
    {
      get 
      {
        return "Devart Connection Manager for ExactTarget connections";
      }
    }

    protected override int DefaultBatchSize
    {
      get 
      {
        return 100;
      }
    }

    protected override void AddCommandParameter(IDbCommand commnad, string pName, DbType dbType)
    {
      // The direct cast throws InvalidCastException for any command that is not an
      // ExactTargetCommand.
      ExactTargetCommand oraCommand = (ExactTargetCommand)commnad;
      ((ExactTargetParameterCollection)oraCommand.Parameters).AddParameter(pName, dbType);
    }

    internal override ComponentBase Helper
    {
      get
      {
        // Hands back the shared singleton rather than creating a helper per component.
        return ExactTargetConnectionManagerInfo.Instance;
      }
    }
	}
}
