/*
 * Runs a script one statement at a time against an IDbConnection. Script text sits in a Lexer that
 * is fed from a string, file, stream or reader, and derived classes split it into statements in
 * TryReadStatement. Until GetStatements caches a list, statements are read straight from the
 * lexer. After that they are taken from the list by statementIndex. Execution goes from
 * ExecuteNext through ScriptStatement back into ExecuteStatementCore, which creates, runs and
 * disposes one command per statement. Changing the text bumps ScriptVersion and drops the list,
 * which makes every earlier ScriptStatement unusable.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.IO;
using System.Text;

namespace Devart.Common
{
	internal abstract class ScriptBase : Component
	{
		/// <summary>
		/// The token source that derived readers pull statements from. GetScriptText and
		/// SetScriptText also read and write the text through it.
		/// </summary>
		protected readonly Lexer ScriptSource;
		/// <summary>
		/// Stays null until GetStatements builds it. While it is null, ExecuteNext and Reset work
		/// directly on the lexer.
		/// </summary>
		private ScriptStatementCollection statements;

		/// <summary>
		/// Used as the timeout when no connection is set, or after SetCommandTimeout has marked it
		/// dirty.
		/// </summary>
		private int commandTimeout = 30;
		private bool cancelled;
		private IDbConnection connection;
		/// <summary>
		/// Index of the next cached statement to run. Reset and GetStatements set it back to 0.
		/// </summary>
		private int statementIndex;

		/// <summary>
		/// Incremented by InvalidateStatements. Each ScriptStatement records it at creation and
		/// throws once the two differ.
		/// </summary>
		internal uint ScriptVersion;
		/// <summary>
		/// Set only by LoadScript(string). It is closed when another file is loaded and in Cleanup;
		/// readers given to the other overloads are not closed here.
		/// </summary>
		private StreamReader fileReader;
		/// <summary>
		/// True once SetCommandTimeout has changed the value. While it is false and a connection
		/// exists, GetCommandTimeout asks ReadCommandTimeout instead of using the field.
		/// </summary>
		protected bool TimeoutDirty;
		/// <summary>
		/// Holds the command that is executing so Cancel can reach it. It is null between
		/// statements.
		/// </summary>
		private IDbCommand currentCommand;
		/// <summary>
		/// Used only while the component has no Site.
		/// </summary>
		private string name;

		private ScriptErrorHandler errorHandlers;
		private ScriptMessageHandler messageHandlers;

		protected abstract bool TryReadStatement(out ScriptStatement statement);

		protected ScriptBase(Lexer source)
		{
			ScriptSource = source;
		}

		protected override void Dispose(bool disposing)
		{
			Cleanup();
			base.Dispose(disposing);
		}

		private void Cleanup()
		{
			if (fileReader != null) fileReader.Close();
			currentCommand?.Dispose();
		}

		/// <summary>
		/// Clears any earlier cancellation, passes the connection to CommonHelpers.a and rewinds.
		/// It then runs statements in non-query mode until ExecuteNext returns false, which happens
		/// at the end of the script or after a cancel.
		/// </summary>
		public void Execute()
		{
			cancelled = false;
			CommonHelpers.a(connection);

			Reset();
			while (ExecuteNext(true, out System.Data.IDataReader _))
			{ }
		}

		public void LoadScript(Stream stream)
		{
			// The stream is decoded with Encoding.Default. Because it is not kept in fileReader,
			// Cleanup does not close it.
			ScriptSource.SetReader(new StreamReader(stream, Encoding.Default));
			InvalidateStatements();
		}

		public void LoadScript(string fileName)
		{
			// Closes the file this overload opened earlier before replacing it.
			if (fileReader != null)
			{
				fileReader.Close();
				fileReader = null;
			}
			fileReader = new StreamReader(fileName, Encoding.Default);
			ScriptSource.SetReader(fileReader);
			InvalidateStatements();
		}

		public void LoadScript(TextReader reader)
		{
			ScriptSource.SetReader(reader);
			InvalidateStatements();
		}

		/// <summary>
		/// Runs one statement and returns its reader. It returns false when no statement is left or
		/// the run was cancelled.
		/// </summary>
		public bool TryExecuteNext(out System.Data.IDataReader reader) => ExecuteNext(false, out reader);

		/// <summary>
		/// Takes the next statement from the lexer or the cached list. Past the end of the list,
		/// statement stays null and the method returns false. When a statement throws, its details
		/// go to the error handlers; the exception is rethrown unless a handler set it as handled.
		/// A handled error counts as executed, so Execute moves on to the next statement.
		/// </summary>
		private bool ExecuteNext(bool nonQuery, out System.Data.IDataReader reader)
		{
			CommonHelpers.a(connection);

			reader = null;
			ScriptStatement statement = null;
			bool executed = false;
			try
			{
				if (statements == null)
					TryReadStatement(out statement);
				else if (statementIndex < statements.Count)
				{
					statement = statements.GetItem(statementIndex);
					statementIndex++;
				}
				
				if(statement != null)
				{
					if (nonQuery)
						statement.ExecuteNonQuery();
					else
						reader = statement.ExecuteReader();
					executed = true;
				}
			}
			catch (Exception ex)
			{
				// When the failure happened before any statement was read, statement is null and
				// the placeholder values of -1 and null are reported. The getters check the script
				// version, so a statement from an older version makes this call throw.
				GetStatementInfo(statement, out var text, out var startOffset, out var length, out var line, out var column, out var kind);
				ScriptErrorEventArgs args = new ScriptErrorEventArgs(ex, text, (int)startOffset, (int)length, line, column, kind);
				OnError(args);
				if (!args.IsHandled())
					throw;

				executed = true;
			}
            // A cancel that arrives during the statement turns the result to false. No message is
            // raised for that statement and Execute's loop stops.
            executed &= !cancelled;
			if (executed)
				OnMessage(statement);
			return executed;
		}

		public virtual void Reset()
		{
            // When reading directly, the lexer is rewound. When a list is cached, only the index
            // goes back, so the list is kept.
            if (statements == null)
                ScriptSource.Reset();
              else statementIndex = 0;
        }

        protected virtual void InvalidateStatements()
		{
            // The version is bumped before the list is dropped, so statements already handed out
            // refuse further use. The next GetStatements then reparses the script.
            ScriptVersion++;
            statements?.Clear();
            statements = null;
        }

        /// <summary>
        /// Statements of kind o are passed over by ExecuteStatementCore without creating a command.
        /// </summary>
        protected virtual bool CanExecute(ScriptStatement statement) => !(statement.GetKind() == StatementKind.o);

        protected void MarkCancelled() => cancelled = true;

        /// <summary>
        /// Cancels the running command if there is one. The flag makes ExecuteNext report false
        /// once the current statement returns.
        /// </summary>
        public virtual void Cancel()
		{
            currentCommand?.Cancel();
            MarkCancelled();
        }

        protected ScriptStatement CreateStatement(int startOffset, int length, int line, int column, string text, StatementKind kind) => new ScriptStatement(this, startOffset, length, line, column, text, kind);

        internal IDataReader ExecuteStatement(ScriptStatement statement, bool nonQuery) => ExecuteStatementCore(statement, nonQuery);

        /// <summary>
        /// GetStatementAction chooses what to do. Action a marks the run cancelled without
        /// executing. Action b builds a command from the connection, applies the timeout, name and
        /// statement text, and runs it. A non-query returns null, as does a statement that
        /// CanExecute rejects. The finally block disposes the command and clears currentCommand on
        /// every path.
        /// </summary>
        protected virtual IDataReader ExecuteStatementCore(ScriptStatement statement, bool nonQuery)
		{
			System.Data.IDataReader reader;
			switch (GetStatementAction(statement, out reader))
			{
                case ExecutionAction.a:
					MarkCancelled();
					break;

                case ExecutionAction.b:
                    {
                        if (!CanExecute(statement))
						break;

                        try
                        {
                            currentCommand = CreateCommand2();
                            currentCommand.CommandTimeout = GetCommandTimeout();
                            AssignCommandName(currentCommand);
                            currentCommand.CommandText = statement.GetText();
                            if (nonQuery)
                            {
                                currentCommand.ExecuteNonQuery();
                                break;
                            }
                            else
                                reader = currentCommand.ExecuteReader();

                        }
                        finally
                        {
                            if (currentCommand != null)
                            {
                                currentCommand.Dispose();
                                currentCommand = null;
                            }
                        }
                        break;
                    }
            }
			return reader;
		}

        protected virtual System.Data.IDbCommand CreateCommand2() => GetConnection().CreateCommand();

        /// <summary>
        /// By default every statement is executed. An override may return a to stop the run, or
        /// hand back its own reader through the out parameter.
        /// </summary>
        protected virtual ExecutionAction GetStatementAction(ScriptStatement statement, out System.Data.IDataReader reader)
		{
			reader = null;
			return ExecutionAction.b;
		}

        /// <summary>
        /// Maps the first token's IntValue to a statement kind. Any value not listed gives kind a,
        /// which TryReadStatement treats as "keep the kind already found".
        /// </summary>
        protected virtual StatementKind MapStatementKind(Token token)
		{
			StatementKind kind = StatementKind.a;
			switch (token.IntValue)
			{
                case 2028:
                    kind = StatementKind.b;
                    break;
                case 2029:
                    kind = StatementKind.c;
                    break;
                case 2031:
                    kind = StatementKind.d;
                    break;
                case 2030:
                    kind = StatementKind.e;
                    break;
                case 2025:
                    kind = StatementKind.h;
                    break;
                case 2027:
                    kind = StatementKind.j;
                    break;
                case 2026:
                    kind = StatementKind.i;
                    break;
                case 2034:
                    kind = StatementKind.l;
                    break;
                case 2035:
                    kind = StatementKind.m;
                    break;
                case 2032:
                    kind = StatementKind.n;
                    break;
                case 2033:
                    kind = StatementKind.f;
                    break;
            }
            return kind;
		}

		protected void OnMessage(ScriptStatement statement)
		{
			if (messageHandlers != null)
			{
				GetStatementInfo(statement, out var text, out var startOffset, out var endOffset, out var line, out var column, out var kind);
				messageHandlers(this, new ScriptMessageEventArgs(text, startOffset, endOffset, line, column, kind));
			}
		}

		/// <summary>
		/// With no statement, all outputs keep their placeholders: null text, -1 numbers and kind
		/// (StatementKind)(-1). A negative offset or length is moved up by 4294967294, so an offset
		/// of -2 is reported as 4294967292.
		/// </summary>
		private static void GetStatementInfo(ScriptStatement statement, out string text, out long startOffset, out long length, out int line, out int column, out StatementKind kind)
		{
			text = null;
			startOffset = -1L;
			length = -1L;
			line = -1;
			column = -1;
			kind = (StatementKind)(-1);
			if (statement != null)
			{
				text = statement.GetText();
				line = statement.GetLineNumber();
				column = statement.GetColumnNumber();
				kind = statement.GetKind();
				startOffset = statement.GetStartOffset() >= 0 ? statement.GetStartOffset() : 4294967294L + statement.GetStartOffset();
				length = statement.GetTextLength() >= 0 ? statement.GetTextLength() : 4294967294L + statement.GetTextLength();
			}
		}

		protected void OnError(ScriptErrorEventArgs args)
		{
			if (errorHandlers != null)
				errorHandlers(this, args);
		}

        public IDbConnection GetConnection() => connection;

        /// <summary>
        /// Stores the connection, then calls OnConnectionChanged so a derived class can pull
        /// settings such as the timeout from it.
        /// </summary>
        public void SetConnection(IDbConnection value)
		{
			connection = value;
			OnConnectionChanged();
		}

        internal string GetStatementText(ScriptStatement statement) => ExtractStatementText(statement);

        protected virtual ScriptStatementCollection CreateStatementList() => new ScriptStatementCollection();

        /// <summary>
        /// Used when a statement has no stored text. It cuts the full script text by the
        /// statement's offset and length, and returns an empty string for a null statement.
        /// </summary>
        protected virtual string ExtractStatementText(ScriptStatement statement)
		{
            if (statement != null)
                return GetScriptText().Substring(statement.GetStartOffset(), statement.GetTextLength());
            return string.Empty;
        }

		protected virtual void OnConnectionChanged()
		{
		}

		public virtual string GetScriptText()
		{
			var s = ScriptSource.GetSourceText();
			// Callers never get null, even when the lexer holds no text.
			return s ?? "";
		}

        public virtual void SetScriptText(string value)
		{
			// Only a real change invalidates, so setting the same text keeps the cached list and
			// its statements valid.
			if (ScriptSource.GetSourceText() != value)
			{
                ScriptSource.SetSourceText(value);
				InvalidateStatements();
			}
		}

        /// <summary>
        /// Needs a text source: while a reader is attached it throws InvalidOperationException. It
        /// rewinds the lexer, reads every statement into a new list once and caches it. Later calls
        /// return the same list until the text changes.
        /// </summary>
        public ScriptStatementCollection GetStatements()
		{
			if (ScriptSource.GetReader() != null)
				throw new InvalidOperationException();
            if (statements == null)
            {
                statements = CreateStatementList();
                ScriptSource.Reset();
                while(TryReadStatement(out ScriptStatement statement))
                    statements.Add(statement);
                statementIndex = 0;
            }
			return statements;
		}

        /// <summary>
        /// Until SetCommandTimeout changes the value and while a connection is set, the timeout
        /// comes from ReadCommandTimeout. Otherwise it is the stored field, which starts at 30.
        /// </summary>
        public int GetCommandTimeout()
		{
            if (!TimeoutDirty && GetConnection() != null)
                return ReadCommandTimeout();
            return commandTimeout;
		}

        public void SetCommandTimeout(int value)
		{
			// Negative values are rejected, zero is accepted. Setting the value it already has
			// leaves TimeoutDirty unchanged.
			if (value < 0)
				throw new ArgumentException(global::Devart.Common.Devart.Data266441.MessageCatalog.a("InvalidCommandTimeout", value));

            if (commandTimeout != value)
			{
                commandTimeout = value;
                TimeoutDirty = true;
            }
		}

        protected virtual int ReadCommandTimeout() => commandTimeout;

        /// <summary>
        /// Acts only when the command exposes a "Name" property through TypeDescriptor. When
        /// CommonHelpers.g accepts the component name, a generated name is used instead: for a
        /// FullName of Devart.Data.DB2.Db2DbScript, the text after the last '.' gives
        /// "Db2DbScript", followed by this object's hash code.
        /// </summary>
        private void AssignCommandName(object command)
		{
            var pd = TypeDescriptor.GetProperties(command).Find("Name", false);
            if(pd != null)
            {
				if (CommonHelpers.g(GetName()))
				{
					string description = GetType().FullName;
					int idx = description.LastIndexOfAny(new char[] { '.' });
					pd.SetValue(command, description.Substring(idx + 1, description.Length - idx - 1) + GetHashCode().ToString());
				}
				else
					pd.SetValue(command, GetName());
			}
		}

		public string GetName()
		{
			// A sited component reports its site's name. Otherwise it reports the stored name, or
			// an empty string.
			if (Site == null)
			{
				if (name != null)
					return name;
				return string.Empty;
			}
			return Site.Name;
		}

		public void SetName(string value)
		{
			// Ignored while sited. Null is stored as an empty string.
			if (Site == null)
				name = value == null ? string.Empty : value;
		}

        /// <summary>
        /// Adds the handler without a lock. It combines against a snapshot and retries if another
        /// thread swapped the delegate before CompareExchange ran. The other three handler methods
        /// follow the same pattern.
        /// </summary>
        public void AddErrorHandler(ScriptErrorHandler handler)
		{
            ScriptErrorHandler current = errorHandlers;
            ScriptErrorHandler previous;
            do
            {
                previous = current;
                ScriptErrorHandler combined = (ScriptErrorHandler)Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref errorHandlers, combined, previous);
            } while (current != previous);
        }

        public void RemoveErrorHandler(ScriptErrorHandler handler)
		{
			ScriptErrorHandler current = errorHandlers;
			ScriptErrorHandler previous;
			do{
				previous = current;
				ScriptErrorHandler remaining = (ScriptErrorHandler)Delegate.Remove(previous, handler);
				current = System.Threading.Interlocked.CompareExchange(ref errorHandlers, remaining, previous);
			} while(current != previous);
		}

        public void AddMessageHandler(ScriptMessageHandler handler)
		{
            ScriptMessageHandler current = messageHandlers;
            ScriptMessageHandler previous;
            do
            {
                previous = current;
                ScriptMessageHandler combined = (ScriptMessageHandler)Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref messageHandlers, combined, previous);
            } while (current != previous);
        }

        public void RemoveMessageHandler(ScriptMessageHandler handler)
		{
            ScriptMessageHandler current = messageHandlers;
            ScriptMessageHandler previous;
            do
            {
                previous = current;
                ScriptMessageHandler remaining = (ScriptMessageHandler)Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref messageHandlers, remaining, previous);
            } while (current != previous);
        }
	}
}
