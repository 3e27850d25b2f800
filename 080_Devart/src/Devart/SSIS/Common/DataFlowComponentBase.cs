using System;
using System.Data;
using Devart.SSIS.Common.Design;
using Devart.SSIS.SqlShim;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.Common
{
	/// <summary>
	/// Summary description for SourceComponent.
	/// </summary>
	internal abstract class DataFlowComponentBase : ComponentBase
	{
		#region Constructor

		protected DataFlowComponentBase()
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Command timeout is fixed at 30 for all derived components.
		/// </summary>
		public override int GetCommandTimeout() { return 30; }
		public override bool SupportsPreview() { return true; }
		/// <summary>
		/// Commands come from the provider factory, so the concrete type is whatever that factory
		/// returns.
		/// </summary>
		public override System.Data.Common.DbCommand CreateCommand3() { return GetProviderFactory().CreateCommand(); }
		public override void GetColumnMetadata(out string name, out Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType dataType, out int length, out int precision, out int scale, out int codepage, DataRow row)
		{
			// Precision and scale are passed in the opposite order to this method's own outputs,
			// so they land swapped against its parameter names.
			SsisHelpers.ReadColumnSchema(row, out name, out dataType, out length, out precision, out scale, out codepage);
		}
		public override SelectStatementDialog CreateEditor(IServiceProvider serviceProvider, IDTSComponentMetaData100 ComponentMetaData, Variables Variables, Connections DesignTimeConnections, bool Source)
		{
#if SSIS_DESIGNER // the source wizard stands in no file: the plain statement dialog, as 083's editor opens
			return new DbSourceWizard(serviceProvider, ComponentMetaData, Variables, DesignTimeConnections, Source);
#else
			return new SelectStatementDialog();
#endif
		}
		public virtual void PrepareCommand(System.Data.Common.DbCommand command, bool bulkInsert)
		{
		}
		#endregion

	}
}
