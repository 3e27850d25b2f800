/*
 * Gives default behaviour for the SsisComponentBase members that concern commands and columns. The
 * defaults are a 30-second timeout, data preview enabled, commands made by the provider factory,
 * column type details read from a schema row by SqlShimCommonComponentAdapter, and the standard
 * component designer. Subclasses still supply GetProviderFactory and the remaining abstract
 * members.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Devart.SSIS.SqlShim;
using Devart.Common;
using DataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType;
using Variables = Microsoft.SqlServer.Dts.Runtime.Variables;
using Connections = Microsoft.SqlServer.Dts.Runtime.Connections;

namespace Devart.SSIS.Common
{
    /// <summary>
    /// Abstract class for component adapters
    /// </summary>
    internal abstract class SsisConnectionManagerBase : SsisComponentBase
    {

        #region Constants

        public override int GetDefaultTimeout() => 30;

        public override bool SupportsDataPreview() => true;

        /// <summary>
        /// Each call makes a new command from whatever factory the subclass returns, so overriding
        /// GetProviderFactory is enough.
        /// </summary>
        public override DbCommand CreateCommand2() => GetProviderFactory().CreateCommand();

        public override void GetColumnInfo(out string dtsTypeString,
            out DataType dtsType, out int length, out int precision, out int scale, out int codePage,
            DataRow schemaRow)
        {
            SqlShimCommonComponentAdapter.GetExternalMetadataColumnExtraProperties(schemaRow,
            out dtsTypeString, out dtsType, out length, out precision, out scale,
            out codePage);
        }

        public override Design.ComponentDesignerBase CreateDesigner(IServiceProvider sp,
            IDTSComponentMetaData100 componentMetaData, Variables variables,
            Connections connections, bool deferMetadataLoad) =>
                new Design.ComponentDesigner(sp, componentMetaData, variables, connections, deferMetadataLoad);

        /// <summary>
        /// Does nothing here; a subclass can override it to prepare a command before use.
        /// </summary>
        public virtual void ConfigureCommand(DbCommand command,
            bool includePredefinedParameters)
        {
        }
        #endregion
    }
}
