using System.Data;
using System.Data.Common;

namespace Devart.Data.PostgreSql
{
	/// <summary>
	///   Provides data for a row updated event with the command typed as <see cref="Devart.Data.PostgreSql.PgSqlCommand"/>.
	/// </summary>
	internal class PgSqlRowUpdatedEventArgs2 : RowUpdatedEventArgs
	{
		#region Constructors

		/// <summary>
		/// Passes all arguments straight to the base class, which holds the row, command, statement
		/// type and mapping.
		/// </summary>
		public PgSqlRowUpdatedEventArgs2(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
			: base(dataRow, command, statementType, tableMapping)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		///   Gets the command executed when the row was updated.
		/// </summary>
		public PgSqlCommand TypedCommand
		{
			// The cast assumes the base Command was set to a PgSqlCommand; any other command type
			// makes this getter throw InvalidCastException.
			get { return (PgSqlCommand)Command; }
		}

		#endregion
	}
}
