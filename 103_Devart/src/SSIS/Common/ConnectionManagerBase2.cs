/*
 * Gives connection managers their default behavior: a login timeout of 30, design-time support,
 * commands from the provider factory, column definitions read from a schema row, and a
 * ComponentEditor as the editing UI. PrepareCommand is an empty hook that derived managers can
 * override to adjust a command before it is used, given the bulk flag passed in.
 */
using System;
using System.Data;
using System.Data.Common;
using Devart.SSIS.SqlShim;
using System.Windows.Forms;
using Devart.SSIS.Common.Design;
using Devart.SSIS.Properties;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.Common
{
	internal abstract class ConnectionManagerBase2 : ConnectionManagerBase3
	{
		public override int LoginTimeout()
		{
			return 30;
		}
		public override bool HasDesignTimeSupport()
		{
			return true;
		}
		public override DbCommand CreateCommand()
		{
			// Each call asks the factory for a new command, and nothing is cached here.
			return this.ProviderFactory().CreateCommand();
		}
		public override void GetColumnDefinition(out string columnName, out Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType dataType, out int length, out int precision, out int scale, out int codePage, DataRow schemaRow)
		{
			PropertyHelper.a(schemaRow, out columnName, out dataType, out length, out precision, out scale, out codePage);
		}
		public override ConnectionEditor CreateEditor(IServiceProvider serviceProvider, IDTSComponentMetaData100 metadata, Variables variables, Connections connections, bool isNew)
		{
			return new ComponentEditor(serviceProvider, metadata, variables, connections, isNew);
		}
		public virtual void PrepareCommand(DbCommand command, bool bulk)
		{
		}
		protected ConnectionManagerBase2()
		{
		}
	}
}
