/*
 * Runs a SQL script one statement at a time against an IDbConnection; subclasses supply parsing
 * through TryReadStatement and may change how each statement is handled through DecideAction,
 * ShouldExecute and CreateCommand2. Script text lives in the shared ScriptSource and can be loaded
 * from a string, stream, reader or file; each change calls Invalidate, which drops the cached
 * statement list. ExecuteNext has two modes: while Statements has not been built it pulls the next
 * statement straight from the source, and otherwise it walks the cached list by currentIndex.
 * Failures raise Error and may be suppressed by the handler, completed steps raise
 * StatementExecuted, and Cancel or RequestStop sets a flag that ends the run after the current
 * step.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.IO;
using System.Reflection;

using Devart.Common;
namespace Devart.Common
{
	internal abstract class StatementExecutor: Component
	{
		protected StatementExecutor(ScriptSource _source)
		{
			this.Source = _source;
		}

		protected override void Dispose(bool disposing)
		{
			// Clean runs before the base disposal so the file reader opened by LoadFromFile and
			// any command still executing are released together with the component.
			this.Clean();
			base.Dispose(disposing);
		}
		private void Clean()
		{
			// Close SQL reader
			if(streamReader != null)
				streamReader.Close();
			
			// Dispose SQL command
			if(command != null)
				command.Dispose();
		}

		protected abstract bool TryReadStatement(out SqlStatement statement);

		public void ExecuteAll()
		{
			// The stop flag is cleared first so that a Cancel from an earlier run does not end
			// this one at once.
			stopExecution = false;
			SqlStringHelper.OpenConnectionIfClosed(connection);
			Reset();
			// The loop discards each result set and ends as soon as ExecuteNext returns false,
			// which happens when the script is exhausted, an unhandled error is rethrown, or a
			// stop was requested.
			IDataReader resultSet;
			while (ExecuteNext(true, out resultSet));
		}

		public void LoadFromStream(Stream inputStream)
		{
			// This reader is not stored in streamReader, so Dispose does not close it; only a
			// reader opened by LoadFromFile is owned and closed here.
			Source.SetText(new StreamReader(inputStream, System.Text.Encoding.Default));
			Invalidate();
		}

		public void LoadFromFile(string fileName)
		{
			// A reader left over from an earlier LoadFromFile call is closed before it is
			// replaced, because Clean only closes the one held in the field.
			if(streamReader != null)
			{
				streamReader.Close();
				streamReader = null;
			}

			streamReader = new StreamReader(fileName, System.Text.Encoding.Default);
			Source.SetText(streamReader);
			Invalidate();
		}
		public void LoadFromReader(TextReader inputReader)
		{
			Source.SetText(inputReader);
			Invalidate();
		}

		public bool ExecuteNext(out IDataReader resultSet)
		{
			return ExecuteNext(false, out resultSet);
		}

		/// <summary>
		/// A statement counts as done only if it exists and ran, or failed and the Error handler
		/// chose to continue; in streaming mode the return value of TryReadStatement is ignored and
		/// a null statement ends the run.
		/// </summary>
		private bool ExecuteNext(bool executeNonQuery, out IDataReader resultSet)
		{
			SqlStringHelper.OpenConnectionIfClosed(connection);
			resultSet = null;
			SqlStatement statement = null;
			bool executeSucceeded = false;
			try
			{
				// A null statements field means the list was never built or was invalidated, so
				// the next statement is parsed straight from the source instead of read from the
				// cache.
				if (statements == null)
					TryReadStatement(out statement);
				else if (currentIndex < statements.Count)
				{
					statement = statements.GetItem(currentIndex);
					currentIndex++;
				}

				if(statement != null)
				{
					if (executeNonQuery)
						statement.ExecuteNonQuery();
					else
						resultSet = statement.ExecuteReader();
					executeSucceeded = true;
				}
			}
			catch(Exception excDetails)
			{
				// Determining error information if any
				string commandText;
				long commandStart;
				long commandEnd;
				int commandLineNumber;
				int commandPosNumber;
				ErrorKind commandType;

				// When no statement was read, for example because parsing itself threw, the event
				// arguments carry the -1 placeholders set by GetCommandErrorInfo.
				GetCommandErrorInfo(statement, out commandText, out commandStart, out commandEnd,
				                    out commandLineNumber, out commandPosNumber, out commandType);

				ExecutionErrorEventArgs commonError = new ExecutionErrorEventArgs(excDetails, commandText, (int)commandStart, (int)commandEnd, 
				                          commandLineNumber, commandPosNumber, commandType);

				OnError(commonError);

				// A bare throw keeps the original stack trace; if the handler asks to continue,
				// the failed statement is treated as done so that ExecuteAll goes on to the next
				// one.
				if(!commonError.Continue())
					throw;
				else
					executeSucceeded = true;
				
			}
			// A stop requested during this step makes the call return false and suppresses
			// StatementExecuted, even though the statement itself ran.
			executeSucceeded &= !stopExecution;
			if (executeSucceeded)
				OnStatementExecuted(statement);
			return executeSucceeded;
		}

		public virtual void Reset()
		{
			// Streaming mode rewinds the parser, while cached mode only moves the index back so
			// the list is not parsed again.
			if(statements == null)
				Source.Init();
			else
				currentIndex = 0;
		}
		protected virtual void Invalidate()
		{
			// ChangeCount grows on each invalidation, so other code can compare it against a value
			// it saved earlier to tell that the script has changed.
			ChangeCount++;
			if (statements != null)
				statements.Clear();
			statements = null;
		}
		protected virtual bool ShouldExecute(SqlStatement statement)
		{
			// Statements of kind cComment are parsed but never sent to the server.
			return statement.Kind != ErrorKind.cComment;
		}
		protected void RequestStop()
		{
			stopExecution = true;
		}
		public virtual void Cancel()
		{
			// The lock pairs with the one in the finally block of ExecuteStatementCore, so Cancel
			// never runs on a command that is being disposed and cleared at the same moment.
			lock (commandLock)
			{
				IDbCommand currentCommand = command;
				if (currentCommand != null)
					currentCommand.Cancel();
			}
			RequestStop();
		}

		protected SqlStatement CreateStatement(int start, int lenght, int lineNumber, int posNumber, string commandText, ErrorKind statementType)
		{
			return new SqlStatement(this, start, lenght, lineNumber, posNumber,
			                                commandText, statementType);
		}
		internal IDataReader ExecuteStatement(SqlStatement statement, bool executeNonQuery)
		{
			return ExecuteStatementCore(statement, executeNonQuery);
		}
		protected virtual IDataReader ExecuteStatementCore(SqlStatement statement, bool executeNonQuery)
		{
			IDataReader resultFromSqlStatement;
			// cStop ends the run and returns null; cMake runs the statement unless ShouldExecute
			// rejects it; any other action returns whatever result set DecideAction produced,
			// without creating a command.
			switch (DecideAction(statement, out resultFromSqlStatement))
			{
				case ExecutionAction.cStop:
					RequestStop();
					break;
				case ExecutionAction.cMake:
					if(ShouldExecute(statement))
					{
						try
						{
							// The command is kept in a field, not a local, so Cancel and Clean can
							// reach it while it executes.
							command = CreateCommand2();
							command.CommandTimeout = CommandTimeout;
							SetCommandName(command);
							command.CommandText = statement.Text;
							if(executeNonQuery)
							{
								command.ExecuteNonQuery();
							}
							else
								resultFromSqlStatement = command.ExecuteReader();
						}
						finally
						{
							// The command is disposed and cleared whether execution succeeded or
							// threw, so each statement gets a fresh command.
							lock (commandLock)
							{
								if(command != null)
								{
									command.Dispose();
									command = null;
								}
							}
						}
					}
					break;
			}
			return resultFromSqlStatement;
		}

		protected virtual IDbCommand CreateCommand2()
		{
			return Connection.CreateCommand();
		}
		protected virtual ExecutionAction DecideAction(SqlStatement statement, out IDataReader resultFromSqlStatement)
		{
			// By default every statement is executed and no result set is supplied in advance.
			resultFromSqlStatement = null;
			return ExecutionAction.cMake;
		}

		protected virtual ErrorKind MapErrorKind(StatementToken token)
		{
			// Token types that none of the cases match fall back to cOther.
			ErrorKind result = ErrorKind.cOther;

			switch (token.Type)
			{
				case 2028:
					result = ErrorKind.cIf;
					break;
				case 2029:
					result = ErrorKind.cWhile;
					break;
				case 2031:
					result = ErrorKind.cInsert;
					break;
				case 2030:
					result = ErrorKind.cDelete;
					break;
				case 2025:
					result = ErrorKind.cSelect;
					break;
				case 2027:
					result = ErrorKind.cUpdate;
					break;
				case 2026:
					result = ErrorKind.cSet;
					break;
				case 2034:
					result = ErrorKind.cUse;
					break;
				case 2035:
					result = ErrorKind.cBeginEnd;
					break;
				case 2032:
					result = ErrorKind.cPreprocessorIf;
					break;
				case 2033:
					result = ErrorKind.cPreprocessorSet;
					break;
			}
			return result;
		}

		protected void OnError(ExecutionErrorEventArgs e)
		{
			if(error != null)
				error(this, e);
		}

		public IDbConnection Connection
		{
			get
			{
				return this.connection;
			}
			set
			{
				this.connection = value;
				OnConnectionChanged();
			}
		}
		internal String GetStatementText(SqlStatement statement)
		{
			return GetSqlText(statement);
		}
		protected virtual StatementCollection CreateStatementList()
		{
			return new StatementCollection();
		}
		protected virtual string GetSqlText(SqlStatement statement)
		{
			// Returns an empty string for a null statement; otherwise it takes the substring that
			// begins at statement.Index and is statement.StartPosition characters long.
			if(statement != null)
				return ScriptText.Substring(statement.Index, statement.StartPosition);
			else
				return String.Empty;
		}
		protected virtual void OnConnectionChanged()
		{
		}

		public virtual string ScriptText
		{
			get
			{
				string commandText = Source.Text;
				// A source with no text yet is shown as an empty string, so callers never receive
				// null.
				if(commandText == null)
					return "";
				return commandText;
			}
			set
			{
				// Setting the same text again leaves the cached statement list intact.
				if(Source.Text != value)
				{
					Source.SetText(value);
					Invalidate();
				}
			}
		}

		private void SetCommandName(object command)
		{
			// The Name property is found through TypeDescriptor because IDbCommand does not
			// declare one; commands that lack it are left unnamed.
			PropertyDescriptor cmdName = TypeDescriptor.GetProperties(command).Find("Name", false);

			if (cmdName != null)
			{
				if (SqlStringHelper.IsEmptyOrSpaces(SiteName))
				{
					String name = GetType().FullName;
					int dot_pos = name.LastIndexOfAny(new char[] { '.' });
					// Without a site name the command is named after the executor's type name
					// without its namespace plus its hash code; for a type A.B.Runner, dot_pos is
					// 3 and the result is Runner followed by the digits of GetHashCode().
					cmdName.SetValue(command, name.Substring(dot_pos + 1, name.Length - dot_pos - 1) + GetHashCode());
				}
				else
					cmdName.SetValue(command, SiteName);
			}
		}
		public string SiteName
		{
			get
			{
				// A site name always takes precedence, and the setter has no effect while the
				// component is sited; a null value is stored as an empty string.
				if (Site != null)
					return Site.Name;
				if (name != null)
					return name;
				return String.Empty;
			}
			set
			{
				if (Site == null)
					name = value == null ? String.Empty : value;
			}
		}
		#region EventAccessors
		public event ErrHandler Error
		{
			add
			{
				ErrHandler _comparand;
				ErrHandler _prev_value = error;
				ErrHandler _new_value;
				// A lock-free update: the handler is combined with the snapshot, and
				// CompareExchange stores the result only if the field still holds that snapshot;
				// otherwise the loop retries with the value another thread wrote.
				do{
					_comparand = _prev_value;
					_new_value = _comparand + value;
					_prev_value = System.Threading.Interlocked.CompareExchange<ErrHandler>(ref error, _new_value, _comparand);
				}while((_prev_value != _comparand));
			}
			remove
			{
				ErrHandler _comparand;
				ErrHandler _prev_value = error;
				ErrHandler _new_value;
				// The same compare-and-swap retry as in add, here removing the handler.
				do{
					_comparand = _prev_value;
					_new_value = _comparand - value;
					_prev_value = System.Threading.Interlocked.CompareExchange<ErrHandler>(ref error, _new_value, _comparand);
				}while((_prev_value != _comparand));
			}
		}
	
		public event NativeSession StatementExecuted
		{
			add
			{
				NativeSession _comparand;
				NativeSession _prev_value = statementExecuted;
				NativeSession _new_value;
				do{
					_comparand = _prev_value;
					_new_value = _comparand + value;
					_prev_value = System.Threading.Interlocked.CompareExchange<NativeSession>(ref statementExecuted, _new_value, _comparand);
				}while((_prev_value != _comparand));
			}
			remove
			{
				NativeSession _comparand;
				NativeSession _prev_value = statementExecuted;
				NativeSession _new_value;
				// The same compare-and-swap retry as in the Error accessors, applied to the
				// StatementExecuted field.
				do{
					_comparand = _prev_value;
					_new_value = _comparand - value;
					_prev_value = System.Threading.Interlocked.CompareExchange<NativeSession>(ref statementExecuted, _new_value, _comparand);
				}while((_prev_value != _comparand));
			}
		}
	
		#endregion
		#region EventsInvocator
		protected void OnStatementExecuted(SqlStatement statement)
		{
			// Position information is gathered only when at least one handler is subscribed.
			if(statementExecuted != null)
			{
				string commandText;
				long commandStart, commandEnd;
				int commandLineNumber, commandPosNumber;
				ErrorKind commandType;
			
				GetCommandErrorInfo(statement, out commandText, out commandStart, out commandEnd,
				                    out commandLineNumber, out commandPosNumber, out commandType);

				statementExecuted(this, new StatementEventArgs2(commandText, commandStart, commandEnd, 
				                                   commandLineNumber, commandPosNumber, commandType));
			}
		}
		private static void GetCommandErrorInfo(SqlStatement statement, out string commandText, out long commandStart, out long commandEnd,
		                                        out int commandLineNumber, out int commandPosNumber, out ErrorKind commandType)
		{
			// Each output starts at -1, so a null statement yields text null and every number -1.
			commandText = null;
			commandStart = -1;
			commandEnd = -1;
			commandLineNumber = -1;
			commandPosNumber = -1;
			commandType = (ErrorKind)(-1);

			if (statement != null)
			{
				commandText = statement.Text;
				commandLineNumber = statement.EndPosition;
				commandPosNumber = statement.LineNumber;
				commandType = statement.Kind;

				// A negative Index is shifted by uint.MaxValue - 1; for Index -1 that gives
				// 4294967295 - 1 - 1 = 4294967293, and non-negative values pass through unchanged.
				// The same rule applies to the end offset on the next line.
				commandStart = statement.Index >= 0 ? statement.Index : (long)uint.MaxValue - 1 + statement.Index;
				commandEnd = statement.StartPosition >= 0 ? statement.StartPosition : (long)uint.MaxValue - 1 + statement.StartPosition;
			}
		}
		#endregion

		public StatementCollection Statements
		{
			get
			{
				// Building the list is refused while the source reports a current statement from
				// GetRealStatement.
				if(Source.GetRealStatement() != null)
					throw new InvalidOperationException();

				if (statements == null)
				{
					// The whole script is parsed once from the start and cached until Invalidate
					// drops it; the index is reset so ExecuteNext begins at the first cached
					// statement.
					statements = CreateStatementList();
					Source.Init();
					SqlStatement parserStatement;
					while (TryReadStatement(out parserStatement))
					{
						statements.Add(parserStatement);
					}
					currentIndex = 0;
				}
				return statements;
			}
		}

		public int CommandTimeout
		{
			get
			{
				// Until a timeout is set explicitly, the value comes from ReadCommandTimeout
				// whenever a connection is present, which by default just returns the stored
				// field.
				if (!TimeoutOverridden && Connection != null)
					return ReadCommandTimeout();
				return commandTimeout;
			}
			set
			{
				// Negative timeouts are rejected, while zero is accepted.
				if (value < 0)
					throw new ArgumentException(global::Devart.Common.Devart.Data525895.ErrorMessages.FormatString("InvalidCommandTimeout", value));
				// Only a change marks the timeout as overridden, so assigning 30 to a new instance
				// leaves it still following ReadCommandTimeout.
				if (commandTimeout != value)
				{
					commandTimeout = value;
					TimeoutOverridden = true;
				}
			}
		}

		protected virtual int ReadCommandTimeout()
		{
			return commandTimeout;
		}

		private bool stopExecution;
		protected readonly ScriptSource Source;
		private StatementCollection statements;
		private String name;
		private NativeSession statementExecuted;
		private ErrHandler error;
		private IDbConnection connection;
		private int currentIndex;
		internal uint ChangeCount;
		private StreamReader streamReader;
		private const int defaultTimeout = 30;
		protected bool TimeoutOverridden;
		private IDbCommand command;
		private readonly object commandLock = new object();
		int commandTimeout = defaultTimeout;
	}
}
