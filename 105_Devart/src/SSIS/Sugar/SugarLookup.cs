/*
 * Configures the shared lookup transform for Sugar data. The base LookupComponent gets from these
 * overrides the connection manager name, type and description it expects, a default batch size,
 * and a way to add typed parameters to its lookup commands. Designer metadata comes from the
 * constants and the Helper singleton.
 */
using Devart.SSIS.Common;
using Devart.SSIS.SqlShim;
using LookupComponent = Devart.SSIS.SqlShim.LookupComponent;
using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Design;
using dts = Microsoft.SqlServer.Dts.Runtime.Wrapper;
using dts_fix = Microsoft.SqlServer.Dts.Runtime;
using dtspipeline = Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Devart.Data.Sugar;
using Microsoft.SqlServer.Dts.Pipeline;

namespace Devart.SSIS.Sugar
{
    /// <summary>
    /// Registers the class with SSIS as a Transform pipeline component, taking its display name,
    /// description, UI type and icon from the constants below so the attribute and the class stay
    /// in step.
    /// </summary>
    [Microsoft.SqlServer.Dts.Pipeline.DtsPipelineComponent(ComponentType = ComponentType.Transform, 
        DisplayName = SugarLookup.ComponentDisplayName, 
        Description = SugarLookup.ComponentDescription, 
        UITypeName = SugarLookup.UiTypeName,
        IconResource = SugarLookup.IconResourceName,
        CurrentVersion = 1)]
    public class SugarLookup : LookupComponent
    {
#region StaticPropertiesValue
        internal const string ComponentDisplayName = "Devart Sugar Lookup";
        internal const string ComponentDescription = "Joins additional columns to the data flow by looking up values in a object of the SugarCRM.";
        internal const string IconResourceName = "Devart.SSIS.Sugar.Images.Lookup.ico";
        internal const string UiTypeName = "Devart.SSIS.Common.Design.LookupComponentUI, Devart.SSIS.Sugar.100, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701";
#endregion
        protected override string ConnectionName
        {
            get { return "SugarConnectionManager"; }
        }

        protected override string ConnectionType
        {
            get { return "QuadeNiaugar"; }
        }

        protected override string ConnectionDescription
        {
            get { return "Devart Connection Manager for Sugar connections"; }
        }

        protected override int DefaultBatchSize
        {
            get { return 30; }
        }

        /// <summary>
        /// The command is cast straight to SugarCommand, so any other IDbCommand throws
        /// InvalidCastException. The parameter goes into that command's lazily created parameter
        /// collection.
        /// </summary>
        protected override void AddCommandParameter(IDbCommand commnad, string pName, DbType dbType)
        {
            ((SugarCommand)commnad).GetParameters().AddParameter(pName, dbType);
        }

        #region Helper
        internal override Common.ComponentBase Helper
        {
            get
            {
                // Hands back the shared SugarComponentInfo instance on every call rather than
                // creating a new object.
                return SugarComponentInfo.Instance;
            }
        }
        #endregion
    }
}
