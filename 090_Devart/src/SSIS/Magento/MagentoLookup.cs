/*
 * Defines an SSIS transform component that adds looked-up columns to the data flow. The
 * DtsPipelineComponent attribute registers it with its display name, description, icon and
 * designer UI type. Everything else comes from the shared lookup base: this class only fills in
 * the connection manager name, type and description, a default batch size, the way parameters are
 * added to a command, and the helper singleton.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.Common;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using System.Data.SqlTypes;
using Devart.Data;
using Devart.Data.Magento;
using Devart.SSIS.Common;

namespace Devart.SSIS.Magento
{
    [DtsPipelineComponent(
        ComponentType = ComponentType.Transform,
        DisplayName = MagentoLookup.DisplayName,
        Description = MagentoLookup.Description,
        UITypeName = MagentoLookup.UITypeName,
        IconResource = MagentoLookup.IconResourceName,
        CurrentVersion = 1)]
    public class MagentoLookup : SqlShim.LookupComponent
    {
        #region Consts
        /// <summary>
        /// These must be compile-time constants because attribute arguments above only accept
        /// constant expressions.
        /// </summary>
        internal const string DisplayName = "Devart Magento Lookup";
        internal const string Description = "Joins additional columns to the data flow by looking up values in a object of Magento CRM.";
        internal const string IconResourceName = "Devart.SSIS.Magento.Images.Lookup.ico";
        /// <summary>
        /// Assembly-qualified name of the designer UI class, so it must match that assembly's name,
        /// version and key token exactly.
        /// </summary>
        internal const string UITypeName = "Devart.SSIS.Common.Design.LookupComponentUI, Devart.SSIS.Magento.120, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701";
        #endregion

        protected override string ConnectionName {
            get { return "MagentoConnectionManager"; }
        }

        /// <summary>
        /// The connection manager type the base component requests when it binds its connection.
        /// </summary>
        protected override string ConnectionType {
            get { return "DevartMagento"; }
        }

        protected override string ConnectionDescription {
            get { return "Devart Connection Manager for Magento connections"; }
        }

        /// <summary>
        /// Overrides the base default with 1.
        /// </summary>
        protected override int DefaultBatchSize
        {
            get { return 1; }
        }

        /// <summary>
        /// Casts to MagentoCommand, so any other IDbCommand type throws InvalidCastException. The
        /// parameter name commnad stands as declared.
        /// </summary>
        protected override void AddCommandParameter(IDbCommand commnad, string pName, DbType dbType) {
            ((MagentoCommand)commnad).GetParameterCollection().AddParameter(pName, dbType); 
        }

        /// <summary>
        /// Returns one shared helper instance rather than creating a new one per component.
        /// </summary>
        internal override ComponentBase Helper
        {
            get { return MagentoHelper.Instance; }
        }
    }
}
