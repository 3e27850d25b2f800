/*
 * Wraps a query as a data command whose select command comes from the given connection; the cast
 * requires that connection to create a DBCommand.
 */
using System.Data;
using Microsoft.SqlServer.Dts.Runtime.Design;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using System.Drawing.Design;
using Microsoft.SqlServer.Dts.Runtime;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Devart.Common;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.Common.Design
{
	internal class QueryAdapter : Devart.Common.DataCommand
	{
		public QueryAdapter(string query, IDbConnection connection)
		{
			IDbCommand command = connection.CreateCommand();
			command.CommandText = query;
			SelectCommand = (Devart.Common.DBCommand)command;
		}
	}
}
