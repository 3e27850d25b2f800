/*
 * Holds the text of one SQL statement with its execution outcome and turns them into status
 * messages. Assigning StatementText resets the outcome and, when auto-formatting is on, lexes the
 * leading keywords to choose a message template such as table created or rows affected. Callers
 * then record results through HasError, IsQuery, Records and UserBreak, wrap execution and
 * fetching in StartTiming and FinishTiming pairs, and read StatusText or ToString, which combine
 * the template, the record count and the rounded timings. StatusTextResult and DmlRowsAffected are
 * the state shared between the keyword analysis and the status getters.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Text;
using Devart.Common;
using Devart.SytaTor.Data;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor
{
  /// <summary>
  /// Implements ISqlExecutionTiming through StartTiming and FinishTiming. Assigning a different
  /// StatementText clears the previous outcome, so an instance can be pointed at a new statement.
  /// </summary>
  public class StatementInfo : ISqlExecutionTiming
  {
    #region Public properties
    public string StatementText
    {
      get { return _statementText; }
      // Assigning the same string again does nothing, so outcome flags and timings survive. Only a
      // different value triggers the analysis and the reset.
      set
      {
        if (_statementText != value)
        {
          _statementText = value;
          if (!string.IsNullOrEmpty(_statementText))
          {
            // With auto-formatting off, the template and row flag left by the previous statement
            // stay as they were.
            if (_autoFormatStatementStatus)
              CalculateStatusText();
          }
          else
          {
            // Null or empty text clears the template and row flag directly, without running the
            // lexer.
            StatusTextResult = string.Empty;
            DmlRowsAffected = false;
          }
          // These resets run after CalculateStatusText, so its closing Records check sees the
          // count left from the previous statement, or 0 on a fresh instance.
          IsQuery = false;
          _executeTime = 0;
          _fetchTime = 0;
          Records = 0;
          HasError = false;
          UserBreak = false;
          _sqlStatementIndex = 0;
        }
      }
    }

    #region AutoFormatStatementStatus
    private bool _autoFormatStatementStatus = true;

    public bool AutoFormatStatementStatus
    {
      get { return _autoFormatStatementStatus; }
      set { _autoFormatStatementStatus = value;}
    }
    #endregion

    #region ScriptPosition
    private Point scriptPosition;

    public Point ScriptPosition
    {
      get { return scriptPosition; }
      set { scriptPosition = value;}
    }
    #endregion

    #region SqlStatement
    private ISqlStatement sqlStatement;

    public ISqlStatement SqlStatement
    {
      get { return sqlStatement; }
      set
      {
        // Clearing the open-timing flag lets the new statement start timing even if an earlier
        // StartTiming was never finished.
        sqlStatement = value;
        _bufferStatusText = string.Empty;
        _isTimingStart = false;
      }
    }
    #endregion

    #region SqlStatementIndex
    private int _sqlStatementIndex;

    public int SqlStatementIndex
    {
      get { return _sqlStatementIndex;}
      set { _sqlStatementIndex = value;}
    }
    #endregion

    #region StatusText
    public string StatusText
    {
      get
      {
        // The checks run in priority order: user break, then error, then open query, then the
        // template, then the generic messages.
        if (UserBreak)
          return SR.StatementInfo_UserBreak;
        
        if (HasError)
          return SR.StatementInfo_ExecuteFailed;
        
        if (IsQuery)
          return SR.StatementInfo_QueryOpened;
        
        // Records > -1 means the template is used only for a non-negative count. A negative count
        // falls through to the generic messages.
        if (!string.IsNullOrEmpty(StatusTextResult) && Records > (-1))
        {
          if (DmlRowsAffected)
          {
            // The template receives the count as {0} and the row word as {1}. Records = 1 picks
            // the singular word, and Records = 0 or 5 picks the plural.
            string number = Records == 1 ? SR.StatementInfo_Row : SR.StatementInfo_Rows;
            return string.Format(CultureInfo.CurrentCulture, StatusTextResult, Records, number);
          }
          else
            return StatusTextResult;
        }

        if (DmlRowsAffected)
          return SR.StatementInfo_DmlSucceded;

        return SR.StatementInfo_StatementSucceded;
      }
    }
    #endregion

    #region HasError
    private bool _hasError;

    public bool HasError
    {
      get { return _hasError; }
      set { _hasError = value; }
    }
    #endregion

    #region IsQuery
    private bool _isQuery;

    public bool IsQuery
    {
      get { return _isQuery; }
      set { _isQuery = value; }
    }
    #endregion

    #region ExecuteTime
    private double _executeTime;

    public double ExecuteTime
    {
      get { return _executeTime; }
    }
    #endregion

    #region FetchTime
    private double _fetchTime;

    public double FetchTime
    {
      get { return _fetchTime; }
    }
    #endregion

    #region Records
    private int _records;

    public int Records
    {
      get { return _records; }
      set { _records = value; }
    }
    #endregion

    #region UserBreak
    private bool _userBreak;

    public bool UserBreak
    {
      get { return _userBreak; }
      set { _userBreak = value; }
    }
    #endregion // UserBreak

    #region DistinctDmlStatus
    public bool DistinctDmlStatus
    {
      get { return _distinctDmlStatus; }
      set
      {
        // The template is rebuilt only when the value actually flips, and this happens even when
        // AutoFormatStatementStatus is off.
        bool needRecalculate = _distinctDmlStatus != value;
        _distinctDmlStatus = value;
        if (needRecalculate)
          CalculateStatusText();
      }
    }
    #endregion
    #endregion

    #region Public methods

    #region StartTiming
    public void StartTiming()
    {
      // A second StartTiming call before FinishTiming is ignored, so the measurement runs from the
      // first start.
      if (_isTimingStart)
        return;
      _isTimingStart = true;

      startTime = MiscUtils.StartTiming();
    }
    #endregion

    #region FinishTiming
    public void FinishTiming(TimingMode mode)
    {
      // FinishTiming without a matching start returns early and leaves the stored times unchanged.
      if (!_isTimingStart)
        return;
      _isTimingStart = false;

      // The result is rounded to three decimals. Any mode other than Fetch or Execute still closes
      // the timing but discards the measurement.
      double time = Math.Round(MiscUtils.FinishTiming(startTime), 3);
      if (mode == TimingMode.Fetch)
      {
        _fetchTime = time;
      }
      else if (mode == TimingMode.Execute)
      {
        _executeTime = time;
      }
    }
    #endregion

    #region AppendStatusText
    public void AppendStatusText(string text)
    {
      // Overwrites the buffer rather than adding to it, so only the last text passed in is printed
      // by ToString.
      _bufferStatusText = text;
    }
    #endregion

    #region ToString
    public override string ToString()
    {
      StringBuilder builder = new StringBuilder(256);
      builder.Append(StatusText);
      builder.Append(' ');
      if (IsQuery)
      {
        // Reports the total of execute and fetch time. Any value below 0.001, which includes a
        // time that was never measured, prints the unknown-time text instead of a number.
        double queryTime = _executeTime + _fetchTime;
        builder.AppendFormat(SR.StatementInfo_QueryTime,
          queryTime < 0.001 ? (object)SR.StatementInfo_UnknownTime : (object)queryTime,
          _executeTime < 0.001 ? (object)SR.StatementInfo_UnknownTime : (object)_executeTime,
          _fetchTime < 0.001 ? (object)SR.StatementInfo_UnknownTime : (object)_fetchTime);
        // A negative record count leaves out the records-selected line.
        if (Records >= 0)
        {
          builder.Append("\r\n");
          builder.AppendFormat(SR.StatementInfo_RecordsSelected, Records);
        }
      }
      else
      {
        builder.AppendFormat(SR.StatementInfo_ExecuteTime,
          _executeTime < 0.001 ? (object)SR.StatementInfo_UnknownTime : (object)_executeTime);
        // The buffered text goes only into non-query output, right after the execute time.
        builder.Append(_bufferStatusText);
      }
      return builder.ToString();
    }
    #endregion
    #endregion

    #region Private methods

    #region CalculateStatusText
    private void CalculateStatusText()
    {
      DmlRowsAffected = false;
      // Only the first few tokens are read. They are compared as exact strings against upper-case
      // literals, so the result depends on the token values this lexer produces.
      Lexer lexer = new Lexer(StatementText, LexerBehavior.OracleNotReplace);
      Token token = lexer.GetNextToken();
      StatusTextResult = string.Empty;
      if (token.Type == TokenType.Word)
      {
        Token keyToken;
        string key = token.Value.ToString();
        // SELECT, INSERT, UPDATE, DELETE, GRANT and REVOKE return early and so skip the fallback
        // at the end.
        if (key == "SELECT")
        {
          StatusTextResult = SR.StatementInfo_QueryOpened;
          return;
        }

        if (key == "INSERT")
        {
          DmlRowsAffected = true;
          // DML statements set DmlRowsAffected so that StatusText formats the record count into
          // the template. DistinctDmlStatus chooses between a statement-specific text and the
          // shared affected text.
          StatusTextResult = DistinctDmlStatus ? SR.StatementInfo_InsertSucceeded : SR.StatementInfo_AffectSucceeded;
          return;
        }

        if (key == "UPDATE")
        {
          DmlRowsAffected = true;
          StatusTextResult = DistinctDmlStatus ? SR.StatementInfo_UpdateSucceeded : SR.StatementInfo_AffectSucceeded;
          return;
        }

        if (key == "DELETE")
        {
          DmlRowsAffected = true;
          StatusTextResult = DistinctDmlStatus ? SR.StatementInfo_DeleteSucceeded : SR.StatementInfo_AffectSucceeded;
          return;
        }

        if (key == "CREATE")
        {
          keyToken = lexer.GetNextToken();
          if (keyToken.Type == TokenType.Word)
          {
            key = keyToken.Value.ToString();
            // After OR REPLACE, the following token is taken as the object kind without a type
            // check. If OR is followed by something else, key stays "OR" and the chain below ends
            // in the generic object-created text.
            if (key == "OR")
            {
              keyToken = lexer.GetNextToken();
              string toc = keyToken.Value.ToString();
              if (toc == "REPLACE")
                key = lexer.GetNextToken().Value.ToString();
              else
                StatusTextResult = string.Empty;
            }
            if (key == "TABLE")
              StatusTextResult = SR.StatementInfo_TableCreated;
            else if (key == "INDEX")
              StatusTextResult = SR.StatementInfo_IndexCreated;
            else if (key == "VIEW")
              StatusTextResult = SR.StatementInfo_ViewCreated;
            else if (key == "PROCEDURE")
              StatusTextResult = SR.StatementInfo_ProcedureCreated;
            else if (key == "FUNCTION")
              StatusTextResult = SR.StatementInfo_FunctionCreated;
            else if (key == "DATABASE")
              StatusTextResult = SR.StatementInfo_DatabaseCreated;
            else if (key == "TRIGGER")
              StatusTextResult = SR.StatementInfo_TriggerCreated;
            else if (key == "TYPE")
            {
              // TYPE and PACKAGE read one more token to tell a BODY apart from the plain object.
              if (lexer.GetNextToken().Value.ToString() == "BODY")
                StatusTextResult = SR.StatementInfo_TypeBodyCreated;
              else
                StatusTextResult = SR.StatementInfo_TypeCreated;
            }
            else if (key == "PACKAGE")
            {
              if (lexer.GetNextToken().Value.ToString() == "BODY")
                StatusTextResult = SR.StatementInfo_PackageBodyCreated;
              else
                StatusTextResult = SR.StatementInfo_PackageCreated;
            }
            else
              StatusTextResult = SR.StatementInfo_ObjectCreated;
          }
          else
            StatusTextResult = string.Empty;
        }
        else if (key == "ALTER")
        {
          // Object kinds not listed here get the generic altered text.
          keyToken = lexer.GetNextToken();
          if (keyToken.Type == TokenType.Word)
          {
            key = keyToken.Value.ToString();
            if (key == "TABLE")
              StatusTextResult = SR.StatementInfo_TableAltered;
            else if (key == "VIEW")
              StatusTextResult = SR.StatementInfo_ViewAltered;
            else if (key == "PROCEDURE")
              StatusTextResult = SR.StatementInfo_ProcedureAltered;
            else if (key == "FUNCTION")
              StatusTextResult = SR.StatementInfo_FunctionAltered;
            else
              StatusTextResult = SR.StatementInfo_ObjectAltered;
          }
          else
            StatusTextResult = string.Empty;
        }
        else if (key == "DROP")
        {
          // DROP has no generic branch, so for example DROP SEQUENCE leaves the result empty and
          // reaches the fallback below.
          keyToken = lexer.GetNextToken();
          if (keyToken.Type == TokenType.Word)
          {
            key = keyToken.Value.ToString();
            if (key == "TABLE")
              StatusTextResult = SR.StatementInfo_TableDropped;
            else if (key == "VIEW")
              StatusTextResult = SR.StatementInfo_ViewDropped;
            else if (key == "PROCEDURE")
              StatusTextResult = SR.StatementInfo_ProcedureDropped;
            else if (key == "FUNCTION")
              StatusTextResult = SR.StatementInfo_FunctionDropped;
            else if (key == "DATABASE")
              StatusTextResult = SR.StatementInfo_DatabaseDropped;
            else if (key == "TRIGGER")
              StatusTextResult = SR.StatementInfo_TriggerDropped;
            else if (key == "TYPE")
            {
              if (lexer.GetNextToken().Value.ToString() == "BODY")
                StatusTextResult = SR.StatementInfo_TypeBodyDropped;
              else
                StatusTextResult = SR.StatementInfo_TypeDropped;
            }
            else if (key == "PACKAGE")
            {
              if (lexer.GetNextToken().Value.ToString() == "BODY")
                StatusTextResult = SR.StatementInfo_PackageBodyDropped;
              else
                StatusTextResult = SR.StatementInfo_PackageDropped;
            }
          }
          else
            StatusTextResult = string.Empty;
        }
        else if (key == "GRANT")
        {
          StatusTextResult = SR.StatementInfo_GrantSucceeded;
          return;
        }
        else if (key == "REVOKE")
        {
          StatusTextResult = SR.StatementInfo_RevokeSucceeded;
          return;
        }
        else
          StatusTextResult = string.Empty;
      }
      else
        StatusTextResult = string.Empty;

      // Example: "DROP SEQUENCE s" with Records = 3 gets the combined success text and
      // DmlRowsAffected = true, so StatusText then formats 3 and the plural word into it.
      if (StatusTextResult == string.Empty && Records >= 0)
      {
        DmlRowsAffected = true;
        StatusTextResult = SR.StatementInfo_StatementSucceded + ". " + SR.StatementInfo_AffectSucceeded;
      }
    }
    #endregion

    #endregion

    #region private fields
    private string _statementText = string.Empty;
    /// <summary>
    /// The message template chosen by CalculateStatusText. When DmlRowsAffected is set, StatusText
    /// uses it as a format string.
    /// </summary>
    private string StatusTextResult = string.Empty;
    private string _bufferStatusText = string.Empty;
    private bool DmlRowsAffected = false;
    /// <summary>
    /// True by default, so INSERT, UPDATE and DELETE get their own messages unless a caller turns
    /// this off.
    /// </summary>
    private bool _distinctDmlStatus = true;
    private bool _isTimingStart;
    /// <summary>
    /// The token returned by MiscUtils.StartTiming, which is handed back to MiscUtils.FinishTiming.
    /// </summary>
    private long startTime;
    #endregion
  }
}
