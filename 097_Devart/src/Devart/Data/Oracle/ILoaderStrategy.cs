/*
 * Abstract base for a bulk-load strategy tied to one OracleDbLoader. The constructor captures the
 * owner's connection, column collection, target table name and a shared event list. Derived
 * classes supply the row, value, flush, commit and abort steps. Callers set column values through
 * the typed Set methods, add rows and call Flush, which pushes pending rows and then counts toward
 * the progress event; cancelling that event aborts the load and throws. Around a load, derived
 * classes can switch the target's constraints, indexes, triggers and redo logging off and back on,
 * each gated by LoaderMode flags read from the owner and run as SQL on the shared connection, with
 * failures offered to the error handler.
 */
using System;
using Devart.Data.Oracle;
using System.ComponentModel;
using System.Text;
using System.Collections.Generic;

namespace Devart.Data.Oracle
{
	internal abstract class ILoaderStrategy
	{
		/// <summary>
		/// Counts Flush calls since the last progress event and goes back to zero each time the
		/// event is raised.
		/// </summary>
		private int notifyCounter;
		private OracleDbLoader owner;
		private OracleConnection connection;
		private LoaderColumnCollection columns;
		private string tableName;
		private System.ComponentModel.EventHandlerList events;
		public abstract void Reset();
		/// <summary>
		/// Collects every column that IsSupportedColumn rejects and, if there are any, throws one
		/// InvalidOperationException naming them all; with none rejected it returns without effect.
		/// </summary>
		public void ValidateColumns()
		{
			System.Collections.Generic.List<Devart.Data.Oracle.ColumnDefinition> unsupported = new System.Collections.Generic.List<Devart.Data.Oracle.ColumnDefinition>();
			foreach (Devart.Data.Oracle.ColumnDefinition column in this.Columns)
			{
				if (!this.IsSupportedColumn(column))
				{
					unsupported.Add(column);
				}
			}
			if (unsupported.Count > 0)
			{
				System.Text.StringBuilder message = new System.Text.StringBuilder();
				message.AppendFormat("Table '{0}' contains field", this.TableName);
				// Pluralises 'field' by the number of rejected columns.
				if (unsupported.Count > 1)
				{
					message.Append("s");
				}
				
				System.Collections.Generic.List<string> typeNames = new System.Collections.Generic.List<string>();
				for (int i = 0; i < unsupported.Count; i++)
				{
					Devart.Data.Oracle.ColumnDefinition column = unsupported[i];
					// Each rejected column is written as its ParameterName followed by its
					// ColumnName in brackets, and entries are separated by commas.
					message.AppendFormat(" '{0}' ({1})", column.ParameterName, column.ColumnName);
					if (i < unsupported.Count - 1)
					{
						message.Append(",");
					}

					// Distinct ColumnName values are tracked only to choose the closing wording:
					// one distinct value gives the singular phrase, more give the plural. Example:
					// two rejected columns sharing one ColumnName yield 'fields' but 'a data
					// type'.
					if (!typeNames.Contains(column.ColumnName))
					{
						typeNames.Add(column.ColumnName);
					}
				}

				if (typeNames.Count == 1)
				{
					message.Append(" with a data type that is not supported by OracleLoader.");
				}
				else
				{
					message.Append(" with a data types that are not supported by OracleLoader.");
				}

				throw new System.InvalidOperationException(message.ToString());
			}
		}
		/// <summary>
		/// Routes a null through the general SetValue overload, so a derived class handles nulls
		/// there.
		/// </summary>
		public void SetNull(int index, Devart.Data.Oracle.LoaderColumnCollection columns)
		{
			this.SetValue(index, null, columns);
		}
		/// <summary>
		/// Progress is counted once per Flush call, after pending data has been pushed; if
		/// FlushPending throws, no progress is counted.
		/// </summary>
		public void Flush()
		{
			this.FlushPending();
			this.RaiseProgress();
		}
		abstract public void AddRow();
		abstract public void Commit();
		abstract protected void Abort();
		/// <summary>
		/// Does nothing while the owner's notify interval is zero or negative. Otherwise each call
		/// bumps the counter, and once the counter reaches the interval and a handler is
		/// registered, the event fires with the count and the counter restarts. Example: with an
		/// interval of 3, the event fires on the third, sixth and ninth Flush with RowCount 3. With
		/// no handler the counter keeps climbing, so a handler added later first sees the whole
		/// accumulated count.
		/// </summary>
		private void RaiseProgress()
		{
			if (this.Owner.GetNotifyAfter() > 0)
			{
				this.notifyCounter++;
				if (this.notifyCounter >= this.Owner.GetNotifyAfter() && this.ProgressHandler != null)
				{
					LoadProgressEventArgs args = new LoadProgressEventArgs(this.notifyCounter);
					// Reset before the handler is invoked, so a handler that throws still leaves
					// the counter at zero.
					this.notifyCounter = 0;
					this.ProgressHandler.Invoke(this.Owner, args);
					// A handler sets Cancel to stop the load: Abort runs first, then the
					// cancellation exception propagates out of Flush.
					if (args.Cancel)
					{
						this.Abort();
						throw new System.OperationCanceledException("OracleLoader operation aborted.");
					}
				}
			}
		}
		/// <summary>
		/// Looked up in the shared event list on each access, so handlers added or removed after
		/// construction take effect.
		/// </summary>
		private Devart.Data.Oracle.NotifyHandler ProgressHandler
		{
			get
			{
				return (Devart.Data.Oracle.NotifyHandler)this.Events[Devart.Data.Oracle.OracleDbLoader.NotifyHandlerKey];
			}
		}
		abstract protected bool IsSupportedColumn(Devart.Data.Oracle.ColumnDefinition column);
		abstract public void SetInt32Value(int index, int value, Devart.Data.Oracle.LoaderColumnCollection columns);
		abstract public void SetDoubleValue(int index, double value, Devart.Data.Oracle.LoaderColumnCollection columns);
		abstract public void SetNumberValue(int index, Devart.Data.Oracle.OracleNumber value, Devart.Data.Oracle.LoaderColumnCollection columns);
		abstract public void SetStringValue(int index, string value, Devart.Data.Oracle.LoaderColumnCollection columns);
		abstract public void SetDateTimeValue(int index, System.DateTime value, Devart.Data.Oracle.LoaderColumnCollection columns);
		abstract public void SetTimeStampValue(int index, Devart.Data.Oracle.OracleTimeStampValue value, Devart.Data.Oracle.LoaderColumnCollection columns);
		abstract public void SetIntervalValue(int index, object value, Devart.Data.Oracle.LoaderColumnCollection columns);
		abstract public void SetObjectValue(int index, Devart.Data.Oracle.LoaderStringValue value, Devart.Data.Oracle.LoaderColumnCollection columns);
		abstract public void SetValue(int index, object value, Devart.Data.Oracle.LoaderColumnCollection columns);
		abstract protected void FlushPending();
		/// <summary>
		/// Skipped when the j flag is set; otherwise disables the target's constraints. Virtual so
		/// derived strategies can replace the behaviour.
		/// </summary>
		protected virtual void DisableConstraints()
		{
			if (!this.HasOption(Devart.Data.Oracle.LoaderMode.j))
			{
				this.ToggleConstraints(true);
			}
		}
		/// <summary>
		/// Mirror of DisableConstraints under the same j flag check.
		/// </summary>
		protected virtual void EnableConstraints()
		{
			if (!this.HasOption(Devart.Data.Oracle.LoaderMode.j))
			{
				this.ToggleConstraints(false);
			}
		}
		/// <summary>
		/// Doubles single quotes so a name can sit inside a SQL string literal; null passes through
		/// as null. Example: O'X becomes O''X.
		/// </summary>
		private static string EscapeLiteral(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}
		/// <summary>
		/// Builds and runs one anonymous PL/SQL block that loops over matching rows of
		/// user_constraints and issues ALTER TABLE ... DISABLE or ENABLE CONSTRAINT for each one.
		/// The cursor query may join a foreign-key branch and a primary-key branch with UNION ALL,
		/// and the h, i and g flags choose which branches and filters appear.
		/// </summary>
		private void ToggleConstraints(bool disable)
		{
			using (OracleCommand command = this.Connection.CreateCommand())
			{
				string owner;
				string table;
				// Owner and table are escaped before being spliced into the query text, because
				// they appear inside quoted literals.
				this.SplitTableName(out owner, out table);
				owner = EscapeLiteral(owner);
				table = EscapeLiteral(table);

				System.Text.StringBuilder sql = new System.Text.StringBuilder(1024);
				sql.Append("BEGIN\n");
				sql.Append("  FOR c IN\n");

				// The foreign-key ('R') branch is included unless both h and i are set; it joins
				// each constraint c to the constraint r that it references.
				if (!this.HasOption(Devart.Data.Oracle.LoaderMode.h) || !this.HasOption(Devart.Data.Oracle.LoaderMode.i))
				{
					sql.Append("  (SELECT c.owner, c.table_name, c.constraint_name, c.constraint_type\n");
					sql.Append("   FROM user_constraints c, user_constraints r\n");
					sql.Append("   WHERE c.constraint_type = 'R'\n");

					// With no owner part in the table name, the referenced-owner filter is dropped
					// and any owner matches.
					if (!string.IsNullOrEmpty(owner))
					{
						sql.Append("   AND c.r_owner = '" + owner + "'\n");
					}

					sql.Append("   AND r.owner = c.r_owner\n");
					sql.Append("   AND c.r_constraint_name = r.constraint_name\n");
					sql.Append("   AND c.table_name = '" + table + "'\n");

					// i without h keeps only foreign keys that reference some other table; h
					// without i keeps only those that reference the target table itself; with
					// neither flag set, both kinds are kept.
					if (!this.HasOption(Devart.Data.Oracle.LoaderMode.h) && this.HasOption(Devart.Data.Oracle.LoaderMode.i))
					{
						sql.Append("   AND r.table_name <> '" + table + "'\n");
					}
					else if (this.HasOption(Devart.Data.Oracle.LoaderMode.h) && !this.HasOption(Devart.Data.Oracle.LoaderMode.i))
					{
						sql.Append("   AND r.table_name = '" + table + "'\n");
					}

					// Only constraints whose status would actually change are picked: enabled ones
					// when disabling, disabled ones when enabling. This status filter applies to
					// the foreign-key branch only.
					if (disable)
					{
						sql.Append("   AND c.status = 'ENABLED'\n");
					}	
					else
					{
						sql.Append("   AND c.status = 'DISABLED'\n");
					}

					// UNION ALL is written only when the primary-key branch follows, which happens
					// when g is not set.
					if (!this.HasOption(Devart.Data.Oracle.LoaderMode.g))
					{
						sql.Append("   UNION ALL\n");
					}
				}

				// The primary-key ('P') branch is included unless g is set. When both h and i are
				// set, it is the only branch, so it opens the parenthesis that the foreign-key
				// branch would otherwise have opened.
				if (!this.HasOption(Devart.Data.Oracle.LoaderMode.g))
				{
					sql.Append((this.HasOption(Devart.Data.Oracle.LoaderMode.h) && this.HasOption(Devart.Data.Oracle.LoaderMode.i) ? "  (" : "   ") + "SELECT c.owner, c.table_name, c.constraint_name, c.constraint_type\n");
					sql.Append("   FROM user_constraints c\n");
					sql.Append("   WHERE c.constraint_type = 'P'\n");

					if (!string.IsNullOrEmpty(owner))
					{
						sql.Append("   AND c.owner = '" + owner + "'\n");
					}

					sql.Append("   AND c.table_name = '" + table + "'\n");
				}

				// Sorting on column 4, the constraint type, puts 'R' before 'P' when disabling and
				// 'P' before 'R' when enabling. Foreign keys therefore go off before the primary
				// key and come back after it. The closing parenthesis ends the cursor query.
				if (disable)
				{
					sql.Append("   ORDER BY 4 DESC)\n");
				}
				else
				{
					sql.Append("   ORDER BY 4 ASC)\n");
				}
				sql.Append("  LOOP\n");
				// The generated DDL wraps owner, table and constraint names in double quotes, so
				// they are used exactly as stored in the dictionary.
				sql.Append("    DBMS_UTILITY.EXEC_DDL_STATEMENT('ALTER TABLE \"' || c.owner || '\".\"' || c.table_name || '\" ");

				if (disable)
				{
					sql.Append("DISABLE CONSTRAINT");
				}
				else
				{
					sql.Append("ENABLE CONSTRAINT");
				}
				sql.Append(" \"' || c.constraint_name || '\"');\n");
				sql.Append("  END LOOP;\n");
				sql.Append("END;");

				command.CommandText = sql.ToString();
				try
				{
					command.ExecuteNonQuery();
				}
				catch (Devart.Data.Oracle.OracleException exception)
				{
					// An OracleException is offered to the error handler with row and column set
					// to -1. If d() on the args returns true, the failure is swallowed and the
					// method returns; otherwise, or when there is no handler, the exception is
					// rethrown.
					if (this.ErrorHandler != null)
					{
						LoadErrorEventArgs args = new LoadErrorEventArgs(exception, -1, -1);
						this.ErrorHandler.Invoke(this.Owner, args);
						if (args.d())
						{
							return;
						}
					}
					throw;
				}
			}
		}
		/// <summary>
		/// Acts only when the e flag is set; the same flag gates EnableIndexes.
		/// </summary>
		protected void DisableIndexes()
		{
			if (this.HasOption(Devart.Data.Oracle.LoaderMode.e))
			{
				this.ToggleIndexes(true);
			}
		}
		protected void EnableIndexes()
		{
			if (this.HasOption(Devart.Data.Oracle.LoaderMode.e))
			{
				this.ToggleIndexes(false);
			}
		}
		/// <summary>
		/// Runs a PL/SQL block with an explicit cursor over the target's indexes, executing ALTER
		/// INDEX ... UNUSABLE to disable them or REBUILD to enable them, one index at a time.
		/// </summary>
		private void ToggleIndexes(bool disable)
		{
			using (OracleCommand command = this.Connection.CreateCommand())
			{
				string owner;
				string table;
				this.SplitTableName(out owner, out table);
				owner = EscapeLiteral(owner);
				table = EscapeLiteral(table);

				System.Text.StringBuilder sql = new System.Text.StringBuilder(1024);
				sql.Append("DECLARE\n");
				sql.Append("  CURSOR table_indexes IS\n");
				sql.Append("    SELECT * FROM ");

				// A schema-qualified table name is looked up in SYS.ALL_INDEXES filtered by owner,
				// and each index name is prefixed with its owner. An unqualified name uses
				// USER_INDEXES, which covers only the current schema.
				if (!string.IsNullOrEmpty(owner))
				{
					sql.Append("SYS.ALL_INDEXES\n");
				}
				else
				{
					sql.Append("USER_INDEXES\n");
				}

				sql.Append("     WHERE");

				if (!string.IsNullOrEmpty(owner))
				{
					sql.Append(" TABLE_OWNER = '" + owner + "' AND");
				}

				sql.Append(" TABLE_NAME = '" + table + "';\n");
				sql.Append("  cursor_record table_indexes% ROWTYPE;\n");
				sql.Append("  sql_command  VARCHAR2(1024);\n");
				sql.Append("BEGIN\n");
				sql.Append("  OPEN table_indexes;\n");
				sql.Append("  LOOP\n");
				sql.Append("    FETCH table_indexes INTO cursor_record;\n");
				// The loop ends once a fetch finds no more rows, and the cursor is closed after
				// the loop.
				sql.Append("    EXIT WHEN NOT table_indexes%FOUND;\n");
				sql.Append("    sql_command:= 'ALTER INDEX '");

				if (!string.IsNullOrEmpty(owner))
				{
					sql.Append(" || cursor_record.OWNER || '.'");
				}

				sql.Append(" || cursor_record.INDEX_NAME || ' ");

				if (disable)
				{
					sql.Append("UNUSABLE';\n");
				}
				else
				{
					sql.Append("REBUILD';\n");
				}

				sql.Append("    EXECUTE IMMEDIATE sql_command;\n");
				sql.Append("  END LOOP;\n");
				sql.Append("  CLOSE table_indexes;\n");
				sql.Append("END;\n");

				command.CommandText = sql.ToString();
				try
				{
					command.ExecuteNonQuery();
				}
				catch (Devart.Data.Oracle.OracleException exception)
				{
					// Same error-handler rule as in ToggleConstraints.
					if (this.ErrorHandler != null)
					{
						LoadErrorEventArgs args = new LoadErrorEventArgs(exception, -1, -1);
						this.ErrorHandler.Invoke(this.Owner, args);
						if (args.d())
						{
							return;
						}
					}
					throw;
				}
			}
		}
		/// <summary>
		/// Splits TableName on dots, dropping empty pieces, and passes each piece used through
		/// OracleIdentifierUtils.d. One piece gives the table with a null owner; two pieces give
		/// owner, then table. Example: SCOTT.EMP takes the owner from SCOTT and the table from EMP.
		/// With three or more pieces, owner stays null and only the first piece is used.
		/// </summary>
		protected void SplitTableName(out string owner, out string table)
		{
			string[] parts = this.TableName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
			table = OracleIdentifierUtils.d(parts[0]);
			owner = null;

			if (parts.Length == 2)
			{
				owner = table;
				table = OracleIdentifierUtils.d(parts[1]);
			}
		}
		/// <summary>
		/// Gated by the f flag, as is EnableTriggers.
		/// </summary>
		protected void DisableTriggers()
		{
			if (this.HasOption(Devart.Data.Oracle.LoaderMode.f))
			{
				this.ToggleTriggers(true);
			}
		}
		protected void EnableTriggers()
		{
			if (this.HasOption(Devart.Data.Oracle.LoaderMode.f))
			{
				this.ToggleTriggers(false);
			}
		}
		/// <summary>
		/// Uses TableName exactly as given, neither split nor escaped. Example: HR.EMP with disable
		/// set runs ALTER TABLE HR.EMP DISABLE ALL TRIGGERS. Errors follow the same handler rule as
		/// the other toggles.
		/// </summary>
		private void ToggleTriggers(bool disable)
		{
			using (OracleCommand command = this.Connection.CreateCommand())
			{
				System.Text.StringBuilder sql = new System.Text.StringBuilder(128);
				sql.Append("ALTER TABLE ");
				sql.Append(this.TableName);

				if (disable)
				{
					sql.Append(" DISABLE");
				}
				else
				{
					sql.Append(" ENABLE");
				}

				sql.Append(" ALL TRIGGERS");

				command.CommandText = sql.ToString();
				try
				{
					command.ExecuteNonQuery();
				}
				catch (Devart.Data.Oracle.OracleException exception)
				{
					if (this.ErrorHandler != null)
					{
						LoadErrorEventArgs args = new LoadErrorEventArgs(exception, -1, -1);
						this.ErrorHandler.Invoke(this.Owner, args);
						if (args.d())
						{
							return;
						}
					}
					throw;
				}
			}
		}
		/// <summary>
		/// Gated by the d flag, as is EnableLogging.
		/// </summary>
		protected void DisableLogging()
		{
			if (this.HasOption(Devart.Data.Oracle.LoaderMode.d))
			{
				this.ToggleLogging(true);
			}
		}
		protected void EnableLogging()
		{
			if (this.HasOption(Devart.Data.Oracle.LoaderMode.d))
			{
				this.ToggleLogging(false);
			}
		}
		/// <summary>
		/// Switches the table between NOLOGGING and LOGGING with one ALTER TABLE on TableName as
		/// given.
		/// </summary>
		private void ToggleLogging(bool disable)
		{
			using (OracleCommand command = this.Connection.CreateCommand())
			{
				System.Text.StringBuilder sql = new System.Text.StringBuilder(128);
				sql.Append("ALTER TABLE ");
				sql.Append(this.TableName);

				if (disable)
				{
					sql.Append(" NOLOGGING");
				}
				else
				{
					sql.Append(" LOGGING");
				}

				command.CommandText = sql.ToString();
				try
				{
					command.ExecuteNonQuery();
				}
				catch (Devart.Data.Oracle.OracleException exception)
				{
					if (this.ErrorHandler != null)
					{
						LoadErrorEventArgs args = new LoadErrorEventArgs(exception, -1, -1);
						this.ErrorHandler.Invoke(this.Owner, args);
						if (args.d())
						{
							return;
						}
					}
					throw;
				}
			}
		}
		protected Devart.Data.Oracle.OracleDbLoader Owner
		{
			get
			{
				return this.owner;
			}
			private set
			{
				this.owner = value;
			}
		}
		protected Devart.Data.Oracle.OracleConnection Connection
		{
			get
			{
				return this.connection;
			}
			private set
			{
				this.connection = value;
			}
		}
		protected Devart.Data.Oracle.LoaderColumnCollection Columns
		{
			get
			{
				return this.columns;
			}
			private set
			{
				this.columns = value;
			}
		}
		protected string TableName
		{
			get
			{
				return this.tableName;
			}
			private set
			{
				this.tableName = value;
			}
		}
		/// <summary>
		/// The owner's batch size, or 0 when the owner has none set.
		/// </summary>
		protected int BatchSize
		{
			get
			{
				return this.Owner.GetBatchSize().GetValueOrDefault();
			}
		}
		/// <summary>
		/// Reads and writes the owner's batch size, so setting this property also changes what
		/// BatchSize returns.
		/// </summary>
		protected int RowLimit
		{
			get
			{
				return this.Owner.GetBatchSize().GetValueOrDefault();
			}
			set
			{
				this.Owner.SetBatchSize(value);
			}
		}
		protected System.ComponentModel.EventHandlerList Events
		{
			get
			{
				return this.events;
			}
			private set
			{
				this.events = value;
			}
		}
		/// <summary>
		/// Read from the shared event list under the owner's RowsLoadedKey on each access; the
		/// toggles and derived loaders invoke it when an OracleException occurs.
		/// </summary>
		protected Devart.Data.Oracle.RowsLoadedHandler ErrorHandler
		{
			get
			{
				return (Devart.Data.Oracle.RowsLoadedHandler)this.Events[Devart.Data.Oracle.OracleDbLoader.RowsLoadedKey];
			}
		}
		/// <summary>
		/// A null owner, connection or column collection, or an empty target name, each throws
		/// ArgumentNullException named after the missing piece. The connection, collection and name
		/// are captured once here, so if the owner replaces them later, that change is not seen
		/// through these properties.
		/// </summary>
		protected ILoaderStrategy(Devart.Data.Oracle.OracleDbLoader owner, System.ComponentModel.EventHandlerList events)
		{
			if (owner == null)
			{
				throw new System.ArgumentNullException("owner");
			}
			if (owner.GetConnection() == null)
			{
				throw new System.ArgumentNullException("connection");
			}
			if (owner.GetColumns() == null)
			{
				throw new System.ArgumentNullException("columns");
			}
			if (string.IsNullOrEmpty(owner.GetTargetName()))
			{
				throw new System.ArgumentNullException("tableName");
			}

			this.Owner = owner;
			this.Connection = owner.GetConnection();
			this.Columns = owner.GetColumns();
			this.TableName = owner.GetTargetName();
			this.Events = events;
		}
		/// <summary>
		/// True only when every bit of mode is set in the owner's loader mode, so a combined mode
		/// requires all of its flags.
		/// </summary>
		protected bool HasOption(Devart.Data.Oracle.LoaderMode mode)
		{
			return (this.Owner.GetLoaderMode() & mode) == mode;
		}	
	}
}
