using System.Data;
using System.Collections.Generic;
using Devart.Common;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Security.Permissions;
using System.Xml.Serialization;
using System;
using System.IO;
using System.Data.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// Represents an Oracle script.
  /// </summary>
  [DesignerSerializer("Devart.Data.Oracle.Design.OracleScriptSerializer, Devart.Data.Oracle.Design",
    "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [ResourceDescription("DbScript_Description")]
  [Designer("Devart.Data.Oracle.Design.OracleScriptDesigner, Devart.Data.Oracle.Design")] 
  internal class OracleScript : DbScript
  {
    /// <summary>
    /// Creates an instance of the OracleScript class.
    /// </summary>
    public OracleScript() : this((string)null, null)
    {
      this._finalizing = false;
    }

    /// <summary>
    /// Creates an instance of the OracleScript class with the specified stream.
    /// </summary>
    /// <param name="stream">A stream with script.</param>
    public OracleScript(Stream stream) : this(stream, null)
    {
    }

    /// <summary>
    /// Creates an instance of the OracleScript class with the specified text
    /// reader.
    /// </summary>
    /// <param name="reader">A TextReader that contains the script.</param>
    /// <overloads>Initializes a new instance of the OracleScript class.</overloads>
    /// <seealso cref="OracleScript()"/>
    public OracleScript(TextReader reader) : this(reader, null)
    {
    }

    /// <summary>
    /// Creates an instance of the OracleScript class with the specified script.
    /// </summary>
    /// <param name="strScript">The script.</param>
    public OracleScript(string strScript) : this(strScript, null)
    {
    }

    /// <summary>
    /// Creates an instance of the OracleScript class with the specified stream and connection.
    /// </summary>
    /// <param name="stream">A stream with script.</param>
    /// <param name="connection">An OracleConnection object.</param>
    public OracleScript(Stream stream, OracleConnection connection) :
      base(new Tokenizer(new StreamReader(stream, DefaultEncodingProvider.GetEncoding()),
      SqlPlusCommands.Prefixes, SqlPlusCommands.Commands,
      TokenizerOptions.AllowSeparatorOnNewLine | TokenizerOptions.AllowSeparatorOnNewLineWithOtherChars))
    {
      // Stream input is read with the encoding from DefaultEncodingProvider.
      this.SetConnection(connection);
    }

    /// <summary>
    /// Creates an instance of the OracleScript class with the given text reader and connection.
    /// </summary>
    /// <param name="reader">A TextReader that contains the script.</param>
    /// <param name="connection">An OracleConnection object.</param>
    public OracleScript(TextReader reader, OracleConnection connection) :
      base(new Tokenizer(reader,
      SqlPlusCommands.Prefixes, SqlPlusCommands.Commands,
      TokenizerOptions.AllowSeparatorOnNewLine | TokenizerOptions.AllowSeparatorOnNewLineWithOtherChars))
    {
      this.SetConnection(connection);
    }

    /// <summary>
    /// Creates an instance of the OracleScript class with the given script and connection.
    /// </summary>
    /// <param name="strScript">The script.</param>
    /// <param name="connection">An OracleConnection object.</param>
    public OracleScript(string strScript, OracleConnection connection) :
      base(new Tokenizer(strScript,
      SqlPlusCommands.Prefixes, SqlPlusCommands.Commands,
      TokenizerOptions.AllowSeparatorOnNewLine | TokenizerOptions.AllowSeparatorOnNewLineWithOtherChars))
    {
      this.SetConnection(connection);
      // Only this constructor also sets Text. The stream and reader overloads leave Text as the
      // base class keeps it.
      this.SetText(strScript);
    }

    private bool _finalizing = false;

    private bool IsNoComponentProvider
    {
      get { return _finalizing || Connection != null; }
    }

    /// <summary>
    /// Releases the unmanaged resources used by the OracleScript and optionally
    /// releases the managed resources.
    /// </summary>
    /// <param name="disposing"><b>true</b> to release both managed and unmanaged resources;
    /// <b>false</b> to release only unmanaged resources.</param>
    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }

    /// <summary>
    /// Gets the reader for the current script statement.
    /// </summary>
    /// <param name="reader">Returns an OracleDataReader object to enumerate results
    /// of the executed script statement.</param>
    public bool TryGetReader(out OracleDataReader reader)
    {
      IDataReader idataReader;
      bool result = base.TryGetReader(out idataReader);
      reader = (OracleDataReader)idataReader;
      return result;
    }

    protected override ScriptParser CreateParser()
    {
      return new ColumnDescriptorCollection();
    }

    protected override IDataReader ExecuteStatement(ScriptStatement statement, bool flag)
    {
      OracleDataReader reader;
      // The Executing handler decides what happens. Handled returns its reader without running the
      // statement, and Cancel also stops the script. Any unknown status is treated like Handled.
      switch (SyntaxProcessing((ColumnDescriptor)statement, out reader))
      {
        case StatementProcessingStatus.Handled:
          return reader;
        case StatementProcessingStatus.Cancel:
          this.Stop();
          return reader;
        case StatementProcessingStatus.NonHandled:
          return base.ExecuteStatement(statement, flag);
        default:
          return reader;
      }
    }

    protected override string GetStatementText(ScriptStatement statement)
    {
      string text = base.GetStatementText(statement);
      // Line continuations are removed only for Execute statements. All other statements pass
      // through unchanged.
      text = RemoveLineContinuations(text, statement.StatementType);
      return text;
    }

    private string RemoveLineContinuations(string text, StatementKind kind)
    {
      if (kind == StatementKind.Execute)
      {
        // Only a hyphen directly before "\n" is removed, so a hyphen before "\r\n" stays. "EXEC
        // p(1,-\n2)" becomes "EXEC p(1,\n2)".
        text = text.Replace("-\n", "\n");
        // Expects non-empty text. A trailing hyphen is dropped first, then a semicolon, so "x;-"
        // becomes "x".
        if (text[text.Length - 1] == '-')
          text = text.Substring(0, text.Length - 1);
        if (text[text.Length - 1] == ';')
          text = text.Substring(0, text.Length - 1);
      }
      return text;
    }

    #region Get Info
    /// <summary>
    /// Records the absolute position (SrcPos plus offset) of each "\r\n". Text shorter than 2 chars
    /// can hold none. For example, SrcPos 10 with text " \r\n\r\n" adds 11 and 13.
    /// </summary>
    internal static void ProcessLineBreakes(CharSpan span, List<int> lineBreaks)
    {
      string text = span.ToString();
      if (text.Length < 2)
        return;
      int idx = 0;
      int newIdx = -1;
      do
      {
        newIdx = text.IndexOf("\r\n", idx);
        if (newIdx >= 0)
        {
          lineBreaks.Add(span.SrcPos + newIdx);
        }
        // The search resumes one past the found '\r', so adjacent pairs are all found.
        idx = newIdx + 1;
      }
      while (newIdx >= 0 && idx <= text.Length - 2);
    }

    /// <summary>
    /// Skips blank tokens, recording their line breaks when a list is given, and returns the first
    /// non-blank token without consuming it.
    /// </summary>
    private static CharSpan SeekForToken(Tokenizer lexer, List<int> lineBreaks)
    {
      CharSpan charSpan = lexer.PeekToken();
      while (charSpan.Kind == CharKind.BLANK)
      {
        if (lineBreaks != null)
          ProcessLineBreakes(charSpan, lineBreaks);
        lexer.Advance();
        charSpan = lexer.PeekToken();
      }
      return charSpan;
    }
    #endregion
    #region Private Methods

    private StatementProcessingStatus SyntaxProcessing(ColumnDescriptor statement, out OracleDataReader result)
    {
      result = null;
      StatementProcessingStatus status = StatementProcessingStatus.NonHandled;

      // With no subscriber the status stays NonHandled, so the base class runs every statement.
      if (Executing != null)
      {
        ParameterDescriptor e = new ParameterDescriptor(statement.UnitType,
            statement.ExecuteSQL, statement.StatementBodyParameters, statement.StatementOptions,
            statement.Separator, statement.StatementType, statement.ColumnType);

        Executing(this, e);

        // The handler's reader and status are returned as the handler left them.
        result = e.Value;
        return e.Status;
      }
      return status;
    }

    protected override bool ShouldExecute(ScriptStatement statement)
    {
      // Every statement is passed to ExecuteStatement, where Executing can still skip or cancel
      // it.
      return true;
    }

    protected override int GetRowCount()
    {
      // The row count comes from the connection when it has one, otherwise from the base class.
      if (Connection != null && Connection.GetConnection() != null)
        return Connection.GetConnection().RowsAffected;
      return base.GetRowCount();
    }
    #endregion
    #region hidden properties
    public OracleConnection Connection
    {
      get { return (OracleConnection)GetConnection(); }
      set
      {
        SetConnection(value);
      }
    }

    public string Text
    {
      get { return GetText(); }
      set { SetText(value); }
    }

    public ColumnDescriptorCollection Options
    {
      get { return (ColumnDescriptorCollection)GetParser(); }
    }
    #endregion

    #region Events

    /// <summary>
    /// Occurs before a script statement is executed.
    /// </summary>
    public event StatementExecutingEventHandler Executing;
    #endregion
#pragma warning disable 169
    private enum DbexecResult { Unknown = 0, Successful = 1, ExceptionThrown = 2, ContinueOnException = 3, CancelExecution = 4, Skipped = 5 };
#pragma warning restore 169
  }
}
