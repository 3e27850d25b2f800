/*
 * Turns command text into a parsed SQL tree and runs it through an execution object built by the
 * schema of the connection's session. PrepareExecution parses the text and enforces the
 * connection's read-only option. It then re-derives Parameters from placeholders, binds a fresh
 * lowercase-named parameter set, reroutes queries over information-schema tables and returns the
 * execution object. ExecuteDataReader expects that object and the same parameter set: it fills in
 * current values and types and wraps the raw result through the subclass's CreateReader. Timeout,
 * data-modification and fetch-size values follow the connection's options until the caller sets
 * them. Every failure except SelectNotExecutableException is converted by WrapException before it
 * leaves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;

using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1535678;
using Devart.Data.Expressions;
using Devart.Data.Internal.Parser;

namespace Devart.Data
{
	internal abstract class DataCommandBase : DbCommandBase, ICloneable
	{
		#region Fields
		/// <summary>
		/// Used by ResetCommandTimeout and ShouldSerializeCommandTimeout, so the designer persists
		/// the timeout only when it differs from 60.
		/// </summary>
		internal const int DefaultCommandTimeout = 60;

		private Connection2 connection;
		/// <summary>
		/// Rebuilt with null values on each PrepareExecution and filled by ExecuteDataReader; it is
		/// null until the first preparation.
		/// </summary>
		private IParameterCollection parameterSet;
		private SqlTokenizer tokenizer;
		private SqlParser parser;
		/// <summary>
		/// These flags record that the caller set the matching property, so assigning a connection
		/// does not overwrite that value with the connection's option.
		/// </summary>
		private bool commandTimeoutSet;
		private bool allowDataModificationSet;
		private bool fetchSizeSet;
		/// <summary>
		/// Values used until a connection with ConnectionOptions supplies its own or the caller
		/// sets one.
		/// </summary>
		private bool allowDataModification = true;
		private int fetchSize = 7;
		#endregion

		#region Constructors
		/// <summary>
		/// ParseStatement hands the text to this tokenizer and then calls the parser built on it,
		/// so the two must stay paired.
		/// </summary>
		internal DataCommandBase()
		{
			tokenizer = new SqlTokenizer();
			parser = new JavaParserBase(tokenizer);
		}

		internal DataCommandBase(string commandText) : this()
		{
			CommandText = commandText;
		}

		/// <summary>
		/// CommandText is set first; the Connection setter then fills in any values the caller has
		/// not set.
		/// </summary>
		internal DataCommandBase(string commandText, Connection2 connection) : this()
		{
			CommandText = commandText;
			Connection = (DbConnection)connection;
		}
		#endregion

		#region Abstract
		/// <summary>
		/// Called by ExecuteDataReader to wrap the raw record reader in the provider's reader type.
		/// </summary>
		internal abstract DataReaderBase CreateReader(IDataRecordReader result, CommandBehavior behavior);

		/// <summary>
		/// Each catch in the execution path, except those for SelectNotExecutableException, throws
		/// what this returns.
		/// </summary>
		protected abstract DbException WrapException(Exception exception);
		#endregion

		#region Properties
		public override int CommandTimeout
		{
			get { return base.CommandTimeout; }
			set
			{
				base.CommandTimeout = value;
				commandTimeoutSet = true;
			}
		}

		public bool AllowDataModification
		{
			get { return allowDataModification; }
			set
			{
				allowDataModification = value;
				allowDataModificationSet = true;
			}
		}

		public int FetchSize
		{
			get { return fetchSize; }
			set
			{
				fetchSize = value;
				fetchSizeSet = true;
			}
		}

		/// <summary>
		/// The getter always returns null and assigned transactions are dropped.
		/// </summary>
		protected override DbTransaction DbTransaction
		{
			get { return null; }
			set { }
		}

		protected override DbConnection DbConnection
		{
			get { return connection; }
			set
			{
				connection = (Connection2)(object)value;
				if (connection != null)
				{
					ConnectionOptions options = connection.GetOptions() as ConnectionOptions;
					// Options of any other type leave all three values as they are.
					if (options != null)
					{
						// Each value is copied only when not set by the caller. The property
						// setter raises the flag, so it is cleared right after, and a later
						// connection can still replace the value. Example: CommandTimeout set to
						// 30 before the connection is assigned stays 30; with no explicit value
						// the connection's default is used.
						if (!commandTimeoutSet)
						{
							CommandTimeout = options.GetDefaultCommandTimeout();
							commandTimeoutSet = false;
						}
						if (!allowDataModificationSet)
						{
							AllowDataModification = options.GetLocalSqlEngine();
							allowDataModificationSet = false;
						}
						if (!fetchSizeSet)
						{
							// Written to the field directly, so the setter's flag is not raised.
							fetchSize = options.GetFailoverRetries();
							fetchSizeSet = false;
						}
					}
				}
			}
		}
		#endregion

		#region Execution
		/// <summary>
		/// The default delegates to the schema; a subclass can override it to build the execution
		/// differently from the same parsed node.
		/// </summary>
		internal virtual VirtualDbCommand CreateExecution(IDataCommand schema, SqlNode node, bool readOnly)
		{
			return schema.CreateExecution(node, readOnly);
		}

		protected override ConnectionCore GetConnectionCore()
		{
			return connection.GetConnectionCore();
		}

		internal void ResetState()
		{
			ResetPrepared();
		}

		protected override IDisposable PrepareExecution(bool prepareOnly, int startRecord, int maxRecords)
		{
			ExceptionContext session = connection.GetSession();
			SqlNode statement = null;
			try
			{
				// Parsing and the read-only check share one try, so syntax errors and read-only
				// violations both leave through WrapException.
				statement = (SqlNode)ParseStatement();
				CheckReadOnly(statement, ((ConnectionOptions)connection.GetOptions()).GetReadOnly());
			}
			catch (SelectNotExecutableException)
			{
				// Rethrown as is so callers can still catch this type; the general catch below
				// would otherwise wrap it.
				throw;
			}
			catch (Exception ex)
			{
				throw WrapException(ex);
			}
			MonitorBase.TraceCommand(connection.GetProvider().GetMonitorContext(), MonitorTracePoint.BeforeEvent, (IDbCommand)this, ActualCommandText);
			// With ParameterCheck on and the command not yet prepared, Parameters is rebuilt from
			// the placeholders in CommandText before binding.
			if (ParameterCheck && !IsPrepared)
				ExtractParameters(CommandText);
			IDisposable execution = null;
			try
			{
				DbParameterCollection parameters = Parameters;
				// A new set for each preparation: names are lowercased, types come from
				// Parameters, and values stay null until ExecuteDataReader fills them.
				parameterSet = new ParameterCollection();
				if (parameters != null && parameters.Count > 0)
				{
					for (int i = 0; i < parameters.Count; i++)
						parameterSet.AddParameter(parameters[i].ParameterName.ToLower(), parameters[i].DbType, null);
				}
				statement = SqlParameterBinder.Bind(statement, parameterSet, ((ConnectionOptions)connection.GetOptions()).GetUtcDates());
				string[] objectNames = ParameterNameExtractor.GetObjectNames(statement);
				if (objectNames != null)
				{
					// If any non-empty object name is an information-schema table, every name must
					// be one; for names {A, B} where only A qualifies, the statement is rejected.
					if (objectNames.Any(name => !string.IsNullOrEmpty(name) && session.GetSchema().GetMetadata().IsInformationSchemaTable(name)))
					{
						if (!objectNames.All(name => session.GetSchema().GetMetadata().IsInformationSchemaTable(name)))
							throw new InvalidOperationException("Statement cannot be executed. Information schema objects must not be used in the same query with other source objects.");
						statement = new SqlInformationSchemaStatement(statement);
					}
				}
				// The execution is read-only whenever AllowDataModification is false.
				execution = CreateExecution(session.GetSchema(), statement, !AllowDataModification);
				MonitorBase.TraceCommand(connection.GetProvider().GetMonitorContext(), MonitorTracePoint.AfterEvent, (IDbCommand)this, ActualCommandText);
			}
			catch (SelectNotExecutableException)
			{
				throw;
			}
			catch (Exception ex)
			{
				// The wrapped exception is traced with the session before it is thrown.
				ex = WrapException(ex);
				MonitorBase.TraceError(connection.GetProvider().GetMonitorContext(), ex, (object)session);
				throw ex;
			}
			return execution;
		}

		/// <summary>
		/// Recognizes two case-insensitive prefixes. "LOCAL:" skips the parser and returns a custom
		/// statement with the rest of the text tagged "local". "PREVIEW:" is stripped and the
		/// remainder parsed; "preview:DELETE FROM T" parses "DELETE FROM T" with Preview true,
		/// while a SELECT ignores the flag. Null or empty text reaches the tokenizer unchanged.
		/// </summary>
		protected virtual object ParseStatement()
		{
			bool preview = false;
			string text = ActualCommandText;
			if (!string.IsNullOrEmpty(text))
			{
				if (text.Length >= 6 && text.StartsWith("LOCAL:", StringComparison.InvariantCultureIgnoreCase))
				{
					SqlCustomStatement localStatement = new SqlCustomStatement(text.Substring(6), "local");
					return localStatement;
				}
				if (text.Length >= 8 && text.StartsWith("PREVIEW:", StringComparison.InvariantCultureIgnoreCase))
				{
					text = text.Substring(8);
					preview = true;
				}
			}
			tokenizer.SetText(text);
			SqlNode statement = null;
			// A parse failure throws with the full text, prefix included; PrepareExecution wraps
			// that exception.
			if (parser.Parse(false))
				statement = parser.GetStatement();
			else
				throw new InvalidOperationException("You have an error in your SQL syntax: '" + ActualCommandText + "'.");
			// Preview is assigned on every UPDATE or DELETE, so it is false when no prefix was
			// given.
			if (statement.Type == SqlNodeType.Update)
				((SqlUpdate)statement).Preview = preview;
			else if (statement.Type == SqlNodeType.Delete)
				((SqlDelete)statement).Preview = preview;
			return statement;
		}

		protected override DbDataReader ExecuteDataReader(CommandBehavior behavior, IDisposable execution, int startRecord, int maxRecords)
		{
			ExceptionContext session = connection.GetSession();
			// Timeout and fetch size are pushed to the session schema on each execution, so
			// changes made after preparation still apply.
			session.GetSchema().SetCommandTimeout(CommandTimeout);
			session.GetSchema().SetFetchSize(FetchSize);
			VirtualDbCommand command = (VirtualDbCommand)execution;
			try
			{
				DbParameterCollection parameters = Parameters;
				if (parameters != null && parameters.Count > 0)
				{
					for (int i = 0; i < parameters.Count; i++)
					{
						// Each value is looked up by name in the set built during preparation;
						// GetParameterValue first converts nulls and dates.
						parameterSet.GetParameter(parameters[i].ParameterName).SetValue(GetParameterValue(parameters[i]));
						parameterSet.GetParameter(parameters[i].ParameterName).SetDbType(parameters[i].DbType);
					}
				}
				MonitorBase.TraceCommand(connection.GetProvider().GetMonitorContext(), MonitorTracePoint.BeforeEvent, (IDbCommand)this, ActualCommandText, -1);
				FetchMode mode = FetchMode.Default;
				// SchemaOnly asks for streaming fetch; every other behavior uses the default mode.
				if ((behavior & CommandBehavior.SchemaOnly) != 0)
					mode = FetchMode.Streaming;
				IDataRecordReader result = command.Execute(parameterSet, mode);
				DataReaderBase reader = CreateReader(result, behavior);
				MonitorBase.TraceCommand(connection.GetProvider().GetMonitorContext(), MonitorTracePoint.AfterEvent, (IDbCommand)this, ActualCommandText, -1);
				return reader;
			}
			catch (SelectNotExecutableException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ex = WrapException(ex);
				MonitorBase.TraceError(connection.GetProvider().GetMonitorContext(), ex, (object)session);
				throw ex;
			}
		}

		protected override string GetProcedureText(string name)
		{
			return null;
		}

		protected override void DescribeProcedure(string name)
		{
		}

		/// <summary>
		/// ParameterCheck is forced on only while base.Prepare runs; the finally block restores the
		/// caller's value even when preparation throws.
		/// </summary>
		public override void Prepare()
		{
			bool parameterCheck = ParameterCheck;
			ParameterCheck = true;
			try
			{
				base.Prepare();
			}
			finally
			{
				ParameterCheck = parameterCheck;
			}
		}

		/// <summary>
		/// The returned text is discarded; only the effect on Parameters matters.
		/// </summary>
		protected override void ParseParameters(string sql)
		{
			ExtractParameters(sql);
		}
		#endregion

		#region Parameters
		private string ExtractParameters(string sql)
		{
			StringBuilder text = new StringBuilder(sql);
			bool inLineComment = false;
			bool inBlockComment = false;
			bool inString = false;
			bool inQuotedName = false;
			int position = 0;
			int nameStart = 0;
			int length = sql != null ? sql.Length : 0;
			List<ProviderParameter> found = null;
			int parameterCount = 0;
			string name = "";
			int positionalIndex = 0;
			while (position < length)
			{
				char current = text[position];
				switch (current)
				{
					// Only a newline ends a line comment; a tab does not.
					case '\n':
						inLineComment = false;
						break;
					case '"':
					case '`':
						if (!inLineComment && !inBlockComment && !inString)
							inQuotedName = !inQuotedName;
						break;
					case '-':
						if (!inBlockComment && !inString && !inQuotedName && position + 1 < length && text[position + 1] == '-')
							inLineComment = true;
						break;
					case '/':
						if (!inLineComment && !inString && !inQuotedName && position + 1 < length && text[position + 1] == '*')
							inBlockComment = true;
						break;
					case '\'':
						if (!inLineComment && !inBlockComment && !inQuotedName)
							inString = !inString;
						break;
					case '*':
						if (!inLineComment && !inString && !inQuotedName && inBlockComment && position + 1 < length && text[position + 1] == '/')
							inBlockComment = false;
						break;
					case ':':
					case '?':
					case '@':
						if (!inLineComment && !inBlockComment && !inString && !inQuotedName)
						{
							// Position moves past the name, and back one where a name was found, so
							// the loop's own increment lands on the character that ended it.
							nameStart = position = position + 1;
							for (; position < length; position++)
							{
								char c = text[position];
								if ((c < '0' || c > '9') && (c < 'A' || c > 'Z') && (c < 'a' || c > 'z') && c != '_')
									break;
							}
							if (position > nameStart || current == '?')
							{
								parameterCount++;
								switch (current)
								{
									case '?':
										name = text.ToString(nameStart, position - nameStart);
										if (!CommonHelper.HasValue(name))
											name = "?" + parameterCount;
										else
											name = "?" + name;
										break;
									case '@':
										name = text.ToString(nameStart - 1, position - nameStart + 1);
										break;
									case ':':
										name = text.ToString(nameStart, position - nameStart);
										break;
									default:
										throw new InvalidOperationException();
								}
								if (found == null)
									found = new List<ProviderParameter>();
								int index = IndexOf(Parameters, name);
								// With ParameterCheck off, a named placeholder already in
								// Parameters is not collected; continue skips both position
								// adjustments, so scanning still resumes at the character that
								// ended the name.
								if (!ParameterCheck && index != -1 && current != '?')
									continue;
								int existing = IndexOf(found, name);
								// Repeated named placeholders give one entry, while every '?'
								// gives its own.
								if (existing == -1 || current == '?')
								{
									ProviderParameter parameter;
									if (index != -1)
										parameter = (ProviderParameter)((ProviderParameter)(object)Parameters[index]).Clone();
									else if (!ParameterCheck && current == '?')
									{
										// With ParameterCheck off, each '?' not matched by name
										// takes a clone of the next existing parameter in order.
										parameter = (ProviderParameter)((ProviderParameter)(object)Parameters[positionalIndex]).Clone();
										if (parameter.ParameterName == "")
											parameter.ParameterName = name;
										positionalIndex++;
									}
									else
									{
										parameter = (ProviderParameter)(object)CreateParameter();
										parameter.ParameterName = name;
									}
									// Clashing names are replaced by "?" plus parameterCount,
									// which advances on each try, so later bare '?' numbers skip
									// the values used here.
									while (IndexOf(found, parameter.ParameterName) != -1)
									{
										parameter.ParameterName = "?" + parameterCount.ToString();
										parameterCount++;
									}
									found.Add(parameter);
								}
								position--;
							}
						}
						break;
				}
				position++;
			}
			// Parameters is replaced by the collected list in order of first appearance; text
			// without placeholders leaves it empty.
			ClearParameters();
			if (found != null)
			{
				foreach (ProviderParameter parameter in found)
					Parameters.Add((object)parameter);
			}
			return text.ToString();
		}

		/// <summary>
		/// Exact, case-sensitive comparison; -1 for a null list or no match.
		/// </summary>
		private int IndexOf(IList list, string name)
		{
			if (list == null)
				return -1;
			for (int i = 0; i < list.Count; i++)
			{
				ProviderParameter parameter = (ProviderParameter)list[i];
				if (parameter.ParameterName == name)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Null and DBNull both give null. DateTime and Time values, or strings read by
		/// DateTime.Parse, are returned as they are when the UtcDates option is on and passed
		/// through ToUniversalTime otherwise.
		/// </summary>
		private object GetParameterValue(DbParameter parameter)
		{
			if (parameter.Value == null || parameter.Value == (object)DBNull.Value)
				return null;
			if (parameter.DbType == DbType.DateTime || parameter.DbType == DbType.Time)
			{
				DateTime value = parameter.Value is DateTime ? (DateTime)parameter.Value : DateTime.Parse((string)parameter.Value);
				if (((ConnectionOptions)connection.GetOptions()).GetUtcDates())
					return value;
				return value.ToUniversalTime();
			}
			return parameter.Value;
		}

		/// <summary>
		/// Under a read-only connection only SELECT and UNION statements pass; with readOnly false
		/// nothing is checked.
		/// </summary>
		private void CheckReadOnly(object statement, bool readOnly)
		{
			bool isQuery = statement is SqlSelect || statement is SqlUnion;
			if (!isQuery)
			{
				if (readOnly)
					throw new InvalidOperationException(ErrorMessages.GetString("Command_ReadonlySource"), (Exception)null);
			}
		}
		#endregion

		#region Cloning
		public DataCommandBase CloneCommand()
		{
			return CreateCopy();
		}

		object ICloneable.Clone()
		{
			return CreateCopy();
		}

		/// <summary>
		/// Activator needs a public parameterless constructor on the runtime type. Connection is
		/// assigned first, loading its defaults, and then the source's values overwrite them. The
		/// flags are cleared so a later connection can still replace those values. Parameters are
		/// not copied here.
		/// </summary>
		protected virtual DataCommandBase CreateCopy()
		{
			DataCommandBase copy = (DataCommandBase)Activator.CreateInstance(GetType());
			copy.Connection = Connection;
			copy.CommandType = CommandType;
			copy.CommandText = CommandText;
			copy.CommandTimeout = CommandTimeout;
			copy.commandTimeoutSet = false;
			copy.AllowDataModification = AllowDataModification;
			copy.allowDataModificationSet = false;
			copy.FetchSize = FetchSize;
			copy.fetchSizeSet = false;
			return copy;
		}
		#endregion

		#region Design
		/// <summary>
		/// Goes through the property setter, so the value counts as explicitly set.
		/// </summary>
		public override void ResetCommandTimeout()
		{
			CommandTimeout = DefaultCommandTimeout;
		}

		protected override bool ShouldSerializeCommandTimeout()
		{
			return CommandTimeout != DefaultCommandTimeout;
		}
		#endregion

		#region Connection notifications
		/// <summary>
		/// The command is registered with the connection while it executes and removed in
		/// OnExecuteFinished; readers are registered when opened.
		/// </summary>
		protected override void OnExecuteStarting()
		{
			connection.AddActiveCommand((DbCommand)this);
		}

		protected override void OnExecuteFinished()
		{
			connection.RemoveActiveCommand((DbCommand)this);
		}

		protected override void OnReaderOpened(DbDataReader reader)
		{
			connection.AddActiveReader(reader);
		}
		#endregion
	}
}
