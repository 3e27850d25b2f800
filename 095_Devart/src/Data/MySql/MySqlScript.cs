/*
 * Runs a MySQL script through the base StatementExecutor, using a ScriptSource set up with its own
 * copy of the escape-command keywords, the client commands, and regex, comment and batch parsing.
 * The user-chosen delimiter is registered in the source's keyword table as code 10010. Whatever
 * code that string had before is saved so it can be put back when the delimiter changes. The
 * delimiter is registered again by the ScriptText setter, Reset, Invalidate and SetDelimiter.
 * Execution errors are passed to registered handlers, whose answer decides what happens next.
 */
using System;
using System.Data;
using Devart.Common;
using CommandKeywords = Devart.Data.MySql.Devart.Data.MySql98838.CommandKeywords;

namespace Devart.Data.MySql
{
	[global::System.ComponentModel.Designer("Devart.Data.MySql.Design.MySqlScriptDesigner, Devart.Data.MySql.Design")]
	[global::System.ComponentModel.Design.Serialization.DesignerSerializer("Devart.Data.MySql.Design.MySqlScriptSerializer, Devart.Data.MySql.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	[Description("DbScript_Description")]
	internal class MySqlScript : StatementExecutor
	{
		#region Private and protected fields

		/// <summary>
		/// Starting value for both the user-set delimiter and the registered keyword string.
		/// </summary>
		const string DefaultDelimiter = ";";

		private MySqlScriptErrorEventHandler onScriptError;

		#endregion

		#region Constructors

		public MySqlScript()
			: this((string)null, null)
		{}

		public MySqlScript(string script)
			: this(script, null)
		{}

		/// <summary>
		/// actualDelimiter is the value exposed through GetDelimiter and SetDelimiter; keyDelimiter
		/// is the string currently written into the keyword table.
		/// </summary>
		private string actualDelimiter = DefaultDelimiter;
		private string keyDelimiter = DefaultDelimiter;
		/// <summary>
		/// Keyword code that keyDelimiter held before it was overwritten with 10010, or -1 if it
		/// had none.
		/// </summary>
		private int oldValue = -1;

		/// <summary>
		/// Each instance receives its own clone of the shared escape-command table.
		/// </summary>
		public MySqlScript(string script, MySqlConnection connection)
			: base(new ScriptSource(
				script,
				(System.Collections.Hashtable)CommandKeywords.escapeCommands.Clone(),
				CommandKeywords.clientCommands,
				ScriptParseOptions.RegularExpressionParser | ScriptParseOptions.CommentSupport | ScriptParseOptions.BatchSupport))
		{
			Source.SetSeparators(new char[0]);
			Source.SetTokenResolver(new TokenResolver(this.ResolveToken));
			SetConnection(connection);
			// Setting the text through the overridden setter also registers the default delimiter.
			ScriptText = script;
		}

		public MySqlScript(System.IO.Stream stream)
			: this(stream, null)
		{}

		/// <summary>
		/// Reads the stream with the system default encoding; unlike the string constructor, it
		/// does not call SetDefaultDelimiter here.
		/// </summary>
		public MySqlScript(System.IO.Stream stream, MySqlConnection connection)
			: base(new ScriptSource(
				new System.IO.StreamReader(stream, System.Text.Encoding.Default),
				(System.Collections.Hashtable)CommandKeywords.escapeCommands.Clone(),
				CommandKeywords.clientCommands,
				ScriptParseOptions.RegularExpressionParser | ScriptParseOptions.CommentSupport | ScriptParseOptions.BatchSupport))
		{
			Source.SetSeparators(new char[0]);
			Source.SetTokenResolver(new TokenResolver(this.ResolveToken));
			SetConnection(connection);
		}

		public MySqlScript(System.IO.TextReader reader)
			: this(reader, null)
		{}

		public MySqlScript(System.IO.TextReader reader, MySqlConnection connection)
			: base(new ScriptSource(
				reader,
				(System.Collections.Hashtable)CommandKeywords.escapeCommands.Clone(),
				CommandKeywords.clientCommands,
				ScriptParseOptions.RegularExpressionParser | ScriptParseOptions.CommentSupport | ScriptParseOptions.BatchSupport))
		{
			Source.SetSeparators(new char[0]);
			Source.SetTokenResolver(new TokenResolver(this.ResolveToken));
			SetConnection(connection);
		}

		#endregion

		#region IDispose implementation

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		#endregion
		public override void Reset()
		{
			base.Reset();
			// Registers actualDelimiter again after the base state has been reset.
			SetDefaultDelimiter(actualDelimiter);
		}

		#region Public properties

		public MySqlConnection GetConnection()
		{
			return (MySqlConnection)Connection;
		}

		public void SetConnection(MySqlConnection value)
		{
			base.Connection = (System.Data.IDbConnection)value;
		}

		public override string ScriptText
		{
			get
			{
				return base.ScriptText;
			}
			set
			{
				base.ScriptText = value;
				SetDefaultDelimiter(actualDelimiter);
			}
		}

		public string GetDelimiter()
		{
			return this.actualDelimiter;
		}

		/// <summary>
		/// The delimiter is registered again only when the value actually changes; setting the same
		/// string does nothing.
		/// </summary>
		public void SetDelimiter(string value)
		{
			if (this.actualDelimiter != value)
			{
				this.actualDelimiter = value;
				SetDefaultDelimiter(this.actualDelimiter);
			}
		}

		public ReaderStatementCollection Parser
		{
			get { return (ReaderStatementCollection)Statements; }
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Statements tagged with the CreateSchema connection context run even when the base rule
		/// would skip them.
		/// </summary>
		protected override bool ShouldExecute(SqlStatement statement)
		{
			return (base.ShouldExecute(statement) || ((ReaderSqlStatement)statement).Connection == ConnectionContext.CreateSchema);
		}

		protected override StatementCollection CreateStatementList()
		{
			return new ReaderStatementCollection();
		}

		protected override void Invalidate()
		{
			base.Invalidate();
			SetDefaultDelimiter(actualDelimiter);
		}

		/// <summary>
		/// Code 3002 maps to Syntax, and 4001 through 4025 inclusive map to Connection (for
		/// example, 4010 gives Connection); every other code uses the base mapping.
		/// </summary>
		protected override ScriptErrorKind MapErrorKind(StatementToken key)
		{
			ScriptErrorKind result = ScriptErrorKind.Common;
			if (key.ErrorCode == 3002)
				result = ScriptErrorKind.Syntax;
			else if (key.ErrorCode >= 4001 && key.ErrorCode <= 4025)
				result = ScriptErrorKind.Connection;
			else
				result = base.MapErrorKind(key);
			return result;
		}

		/// <summary>
		/// With no handler, reader stays null and ThrowException is returned. Otherwise every
		/// handler receives the same args object, and its ScriptErrorAction and TypedReader are
		/// read after the last handler returns.
		/// </summary>
		protected override ScriptExecuteResult DecideAction(SqlStatement statement, out IDataReader reader)
		{
			reader = null;

			ScriptExecuteResult result = ScriptExecuteResult.ThrowException;
			if (onScriptError != null)
			{
				MySqlStatementEventArgs a = new MySqlStatementEventArgs(
					statement.Text,
					statement.Index,
					statement.StartPosition,
					statement.EndPosition,
					statement.LineNumber,
					statement.Kind,
					((ReaderSqlStatement)statement).Connection
				);
				onScriptError(this, a);
				reader = a.TypedReader;
				return a.ScriptErrorAction;
			}
			return result;
		}

		protected override void OnConnectionChanged()
		{
			// Takes the provider connection's default timeout only when no timeout was set
			// explicitly, then clears TimeoutOverridden again so that the timeout still counts as
			// not overridden.
			if (!TimeoutOverridden && GetConnection() != null)
			{
				MySqlInternalConnection c = GetConnection().ProviderConnection as MySqlInternalConnection;
				if (c != null)
				{
					CommandTimeout = c.DefaultCommandTimeout;
					TimeoutOverridden = false;
				}
			}
		}

		/// <summary>
		/// First undoes the previous registration, putting oldValue back or removing the key. Then
		/// it saves what newValue displaces and maps newValue to 10010. For example, going from ";"
		/// to "$$" with neither in the table removes ";", sets oldValue to -1, maps "$$" to 10010
		/// and leaves the maximum token length at 3.
		/// </summary>
		private void SetDefaultDelimiter(string newValue)
		{
			if (oldValue >= 0)
				Source.GetKeywords()[keyDelimiter] = oldValue;
			else
				Source.GetKeywords().Remove(keyDelimiter);
			if (keyDelimiter.Length > Source.GetMaxTokenLength())
				Source.SetMaxTokenLength(3);

			keyDelimiter = newValue;
			object value = Source.GetKeywords()[keyDelimiter];
			if (value != null)
				oldValue = (int)value;
			else
				oldValue = -1;
			Source.GetKeywords()[keyDelimiter] = 10010;
			// The maximum token length is at least 3 and grows to fit a longer delimiter; for
			// example, "END$$" gives 5.
			Source.SetMaxTokenLength((keyDelimiter.Length < 3) ? 3 : keyDelimiter.Length);
		}

		/// <summary>
		/// The fixed token texts are checked before the delimiter. A delimiter equal to one of
		/// them, such as "/", therefore resolves to that fixed code and not to 10010.
		/// </summary>
		private object ResolveToken(string text)
		{
			switch (text)
			{
				case "*":
					return 1001;
				case "=":
					return 1002;
				case ":":
					return 1003;
				case ",":
					return 1004;
				case "-":
					return 1005;
				case ".":
					return 1006;
				case "/":
					return 1007;
				case ")":
					return 1008;
				case "(":
					return 1009;
				case "`":
					return 10002;
				case "--":
				case "#":
					return 10005;
				case "/*!":
					return 10009;
				case "\\c":
				case "\\p":
				case "\\r":
				case "\\t":
				case "\\w":
					return 4001;
				case "\\d":
					return 4005;
				case "\\e":
					return 4006;
				case "\\q":
					return 4008;
				case "\\g":
					return 4009;
				case "\\h":
					return 4010;
				case "\\n":
					return 4011;
				case "\\#":
					return 4017;
				case "\\.":
					return 4018;
				case "\\s":
					return 4019;
				case "\\!":
					return 4020;
				case "\\u":
					return 4022;
			}
			if (IsDelimiter(text))
				return 10010;
			return null;
		}

		/// <summary>
		/// Compares with keyDelimiter, the string last registered by SetDefaultDelimiter, not with
		/// actualDelimiter.
		/// </summary>
		private bool IsDelimiter(string text)
		{
			return text == keyDelimiter;
		}

		protected override int ReadCommandTimeout()
		{
			if (GetConnection() != null && GetConnection().ProviderConnection != null)
				return ((MySqlInternalConnection)GetConnection().ProviderConnection).DefaultCommandTimeout;
			// Used when there is no connection or no provider connection.
			return base.ReadCommandTimeout();
		}

		#endregion

		/// <summary>
		/// Handlers are combined into one multicast delegate, which DecideAction invokes in the
		/// order they were added.
		/// </summary>
		public void AddExecuteHandler(MySqlScriptErrorEventHandler value)
		{
			onScriptError = (MySqlScriptErrorEventHandler)Delegate.Combine(onScriptError, value);
		}

		/// <summary>
		/// Delegate.Remove drops the last matching occurrence; removing a handler that was never
		/// added leaves the list unchanged.
		/// </summary>
		public void RemoveExecuteHandler(MySqlScriptErrorEventHandler value)
		{
			onScriptError = (MySqlScriptErrorEventHandler)Delegate.Remove(onScriptError, value);
		}
	}
}
