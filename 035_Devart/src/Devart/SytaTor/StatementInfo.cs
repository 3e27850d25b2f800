/*
 * Tracks one SQL statement of a script run: its text, a status message taken from its leading
 * keywords, the outcome flags, the row count and the execute and fetch timings, and turns them
 * into status text. Setting the text clears earlier results and, when auto-format is on, runs
 * SetStatementStatus. That method lexes the first tokens to choose a report template and to decide
 * whether the statement changes rows. During execution callers wrap each phase in StartTiming and
 * FinishTiming and set IsQuery, HasError, Records and UserBreak. StatusText and ToString then read
 * those values in a fixed order of priority.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using Devart.Common;
using Devart.Shell.Utils;

namespace Devart.SytaTor
{
    /// <summary>
    /// Holds the state of one statement; an instance is reused when its text changes, because the
    /// StatementText setter resets the per-run results.
    /// </summary>
    public class StatementInfo
    {
        #region Private members

        /// <summary>
        /// Starts empty rather than null, so the first non-empty text counts as a change in the
        /// setter.
        /// </summary>
        string statementText = string.Empty;
        bool autoFormatStatementStatus = true;

        /// <summary>
        /// Format template chosen by SetStatementStatus; for statements that change rows it is
        /// filled with the row count and a row or rows word in StatusText.
        /// </summary>
        string reportStatus = string.Empty;
        /// <summary>
        /// Extra text that ToString adds after the execute time for non-query statements; the
        /// SqlStatement setter clears it.
        /// </summary>
        string executeMessage = string.Empty;
        bool simpleQuery = true;
        /// <summary>
        /// Chooses between the per-command insert, update and delete messages (true) and the shared
        /// affected-rows message (false).
        /// </summary>
        bool updateDistinct = true;
        private Data.ISqlStatement stmt;
        private bool isQuery;
        private bool isDml;
        private double queryTime;
        private double fetchTime;
        /// <summary>
        /// A negative value stops the templated status and the records-selected line from being
        /// shown.
        /// </summary>
        private int records;
        private bool error;
        private bool userBreak;
        /// <summary>
        /// Position of the statement in the script, exposed as ScriptPosition.
        /// </summary>
        private Point written;
        private int statementIndex;
        /// <summary>
        /// Guards against nested or repeated timing: StartTiming does nothing while it is set, and
        /// FinishTiming does nothing while it is clear.
        /// </summary>
        private bool timingStarted;
        /// <summary>
        /// Opaque start mark from MiscUtils.StartTiming; it is only passed back to
        /// MiscUtils.FinishTiming.
        /// </summary>
        private long startTime;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the statement text.
        /// </summary>
        public string StatementText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return statementText;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Assigning the same text does nothing, so the results and flags of the last run
                // survive.
                if (statementText != value)
                {
                    statementText = value;
                    // With auto-format off, non-empty text leaves reportStatus and isDml as they
                    // were for the earlier text.
                    if (!string.IsNullOrEmpty(statementText))
                    {
                        if (autoFormatStatementStatus)
                            SetStatementStatus();
                    }
                    else
                    {
                        reportStatus = string.Empty;
                        isDml = false;
                    }
                    // Clears the results of any earlier run so that status and timings describe
                    // only the new text.
                    isQuery = false;
                    queryTime = 0;
                    fetchTime = 0;
                    records = 0;
                    error = false;
                    userBreak = false;
                    statementIndex = 0;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the status is determined from the statement text when the text changes.
        /// </summary>
        public bool AutoFormatStatementStatus
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return autoFormatStatementStatus; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                autoFormatStatementStatus = value;
            }
        }

        /// <summary>
        /// Gets or sets the script position.
        /// </summary>
        public Point ScriptPosition
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return written;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                written = value;
            }
        }

        /// <summary>
        /// Gets or sets the sql statement.
        /// </summary>
        public Data.ISqlStatement SqlStatement
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return stmt;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                stmt = value;
                // A new statement object starts with no execute message and no pending timing, so
                // the next StartTiming takes a fresh start mark.
                executeMessage = string.Empty;
                timingStarted = false;
            }
        }

        /// <summary>
        /// Gets or sets the statement index.
        /// </summary>
        /// <value>The statement index.</value>
        public int SqlStatementIndex
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return statementIndex;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                statementIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the query is simple.
        /// </summary>
        /// <value><c>true</c> if simple query; otherwise, <c>false</c>.</value>
        public bool SimpleQuery
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return simpleQuery;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                simpleQuery = value;
            }
        }

        /// <summary>
        /// Gets the status of the statement execute.
        /// </summary>
        public string StatusText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Priority order: user break, then error, then an open query, then the keyword
                // template, then a generic success message.
                if (userBreak)
                    return SR.StatementInfo_UserBreak;

                if (error)
                    return SR.StatementInfo_ExecuteFailed;

                if (isQuery)
                    return SR.StatementInfo_QueryOpened;

                // The template is used only when one was found and records is not negative.
                if (!string.IsNullOrEmpty(reportStatus) && records > -1)
                {
                    if (isDml)
                    {
                        // The word form follows the count, e.g. records = 1 picks the singular
                        // word and records = 3 the plural one; the count fills {0} and the word
                        // fills {1}.
                        string rows = records == 1 ? SR.StatementInfo_Row : SR.StatementInfo_Rows;
                        return String.Format(CultureInfo.CurrentCulture, reportStatus, records, rows);
                    }

                    return reportStatus;
                }

                // Reached when no template applies, e.g. unrecognized text or a negative records
                // value.
                if (isDml)
                    return SR.StatementInfo_DmlSucceded;
                else
                    return SR.StatementInfo_StatementSucceded;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has error.
        /// </summary>
        /// <value><c>true</c> if error; otherwise, <c>false</c>.</value>
        public bool HasError
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return error;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                error = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the statement is a query.
        /// </summary>
        /// <value><c>true</c> if this instance is query; otherwise, <c>false</c>.</value>
        public bool IsQuery
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return isQuery;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                isQuery = value;
            }
        }


        /// <summary>
        /// Gets the execute time.
        /// </summary>
        public double ExecuteTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return queryTime;
            }
        }

        /// <summary>
        /// Gets the fetch time.
        /// </summary>
        public double FetchTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return fetchTime;
            }
        }

        /// <summary>
        /// Gets or sets the records.
        /// </summary>
        /// <value>The records.</value>
        public int Records
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return records;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                records = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether user perform break command.
        /// </summary>
        /// <value><c>true</c> if user break; otherwise, <c>false</c>.</value>
        public bool UserBreak
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return userBreak;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                userBreak = value;
            }
        }

        public bool DistinctDmlStatus
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return updateDistinct; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                // SetStatementStatus runs only when the value actually changes, so the template
                // switches between the distinct and the shared DML message. Unlike the
                // StatementText setter, this ignores AutoFormatStatementStatus.
                bool isIdentical = updateDistinct == value;
                updateDistinct = value;
                if (!isIdentical)
                    SetStatementStatus();
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Starts the timing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartTiming()
        {
            // The first start wins, so a second call before FinishTiming keeps the earlier start
            // mark.
            if (timingStarted)
                return;
            startTime = MiscUtils.StartTiming();
            timingStarted = true;
        }

        /// <summary>
        /// Finishes the timing.
        /// </summary>
        /// <param name="mode">The mode.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FinishTiming(TimingMode mode)
        {
            if (!timingStarted)
                return;
            // Cleared before measuring, so a second FinishTiming without a new StartTiming leaves
            // the stored times alone.
            timingStarted = false;
            // Rounded to three decimals, e.g. 1.23456 becomes 1.235; a result below 0.0005 rounds
            // to 0, which ToString shows as unknown.
            double time = Math.Round(MiscUtils.FinishTiming(startTime), 3);
            // Any mode other than Fetch or Execute discards the measured time but still stops the
            // timing.
            if (mode == TimingMode.Fetch)
                fetchTime = time;
            else if (mode == TimingMode.Execute)
                queryTime = time;
        }

        /// <summary>
        /// Appends the status text.
        /// </summary>
        /// <param name="text">The text.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendStatusText(string text)
        {
            // Replaces any earlier message instead of adding to it; only the last text given is
            // shown.
            executeMessage = text;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="StatementInfo"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents the current <see cref="StatementInfo"/>.
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            // Builds the status text, a space, then either the timing breakdown for queries or the
            // execute time plus the execute message for other statements.
            StringBuilder sb = new StringBuilder(256);
            sb.Append(StatusText);
            sb.Append(' ');

            if (isQuery)
            {
                // The total is execute time plus fetch time, e.g. 0.25 + 1.5 = 1.75; any value
                // below 0.001 is shown as the unknown-time text instead of a number.
                double totalTime = queryTime + fetchTime;
                sb.AppendFormat(SR.StatementInfo_QueryTime,
                  totalTime < 0.001 ? SR.StatementInfo_UnknownTime : (object)totalTime,
                  queryTime < 0.001 ? SR.StatementInfo_UnknownTime : (object)queryTime,
                  fetchTime < 0.001 ? SR.StatementInfo_UnknownTime : (object)fetchTime);
                // The records line goes on a new line and is left out when records is negative.
                if (records >= 0)
                {
                    sb.Append("\r\n");
                    sb.AppendFormat(SR.StatementInfo_RecordsSelected, records);
                }
            }
            else
            {
                sb.AppendFormat(SR.StatementInfo_ExecuteTime,
                  queryTime < 0.001 ? SR.StatementInfo_UnknownTime : (object)queryTime);
                sb.Append(executeMessage);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Read the status of the typed statement.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetStatementStatus()
        {
            // Cleared first, so every path that finds no keyword leaves no template and no DML
            // flag, apart from the fallback at the end.
            isDml = false;
            reportStatus = string.Empty;

            Lexer lexer = new Lexer(statementText, LexerBehavior.Default);
            Token token = lexer.GetNextToken();
            // Only an identifier as the first token is examined; any other first token gives an
            // empty template. Keywords are matched with exact, case-sensitive string equality
            // against uppercase words.
            if (token.Type == TokenType.Identifier)
            {
                Token nextToken;
                string tokenValue = token.Value.ToString();
                // SELECT gets a fixed message but does not set isDml, so StatementText shows it
                // without a row count.
                if (tokenValue == "SELECT")
                    reportStatus = SR.StatementInfo_QueryOpened;

                else if (tokenValue == "INSERT")
                {
                    // INSERT, UPDATE and DELETE mark the statement as row-changing, so StatusText
                    // fills the template with the row count.
                    isDml = true;
                    reportStatus = DistinctDmlStatus ? SR.StatementInfo_InsertSucceeded : SR.StatementInfo_AffectSucceeded;
                }
                else if (tokenValue == "UPDATE")
                {
                    isDml = true;
                    reportStatus = DistinctDmlStatus ? SR.StatementInfo_UpdateSucceeded : SR.StatementInfo_AffectSucceeded;
                }
                else if (tokenValue == "DELETE")
                {
                    isDml = true;
                    reportStatus = DistinctDmlStatus ? SR.StatementInfo_DeleteSucceeded : SR.StatementInfo_AffectSucceeded;
                }

                else if (tokenValue == "CREATE")
                {
                    // The object kind is read from the next token, e.g. "CREATE TABLE t" gives the
                    // table-created message.
                    nextToken = lexer.GetNextToken();
                    if (nextToken.Type == TokenType.Identifier)
                    {
                        tokenValue = nextToken.Value.ToString();
                        // For "CREATE OR REPLACE VIEW v" the REPLACE token is consumed and the
                        // token after it, VIEW, becomes the object kind. If OR is not followed by
                        // REPLACE, tokenValue stays "OR" and falls through to the generic
                        // object-created message.
                        if (tokenValue == "OR")
                        {
                            nextToken = lexer.GetNextToken();
                            if (nextToken.Value.ToString() == "REPLACE")
                                tokenValue = lexer.GetNextToken().Value.ToString();
                            else
                                reportStatus = string.Empty;
                        }
                        if (tokenValue == "TABLE")
                            reportStatus = SR.StatementInfo_TableCreated;
                        else if (tokenValue == "INDEX")
                            reportStatus = SR.StatementInfo_IndexCreated;
                        else if (tokenValue == "VIEW")
                            reportStatus = SR.StatementInfo_ViewCreated;
                        else if (tokenValue == "PROCEDURE")
                            reportStatus = SR.StatementInfo_ProcedureCreated;
                        else if (tokenValue == "FUNCTION")
                            reportStatus = SR.StatementInfo_FunctionCreated;
                        else if (tokenValue == "DATABASE")
                            reportStatus = SR.StatementInfo_DatabaseCreated;
                        else if (tokenValue == "TRIGGER")
                            reportStatus = SR.StatementInfo_TriggerCreated;
                        else if (tokenValue == "TYPE")
                        {
                            // Reads one more token to tell a type body from a type specification;
                            // the PACKAGE branch uses the same lookahead.
                            if (lexer.GetNextToken().Value.ToString() == "BODY")
                                reportStatus = SR.StatementInfo_TypeBodyCreated;
                            else
                                reportStatus = SR.StatementInfo_TypeCreated;
                        }
                        else if (tokenValue == "PACKAGE")
                        {
                            if (lexer.GetNextToken().Value.ToString() == "BODY")
                                reportStatus = SR.StatementInfo_PackageBodyCreated;
                            else
                                reportStatus = SR.StatementInfo_PackageCreated;
                        }
                        else
                            reportStatus = SR.StatementInfo_ObjectCreated;
                    }
                    else
                        reportStatus = string.Empty;
                }

                else if (tokenValue == "ALTER")
                {
                    // ALTER on a kind not listed gets the generic object-altered message.
                    nextToken = lexer.GetNextToken();
                    if (nextToken.Type == TokenType.Identifier)
                    {
                        tokenValue = nextToken.Value.ToString();
                        if (tokenValue == "TABLE")
                            reportStatus = SR.StatementInfo_TableAltered;
                        else if (tokenValue == "VIEW")
                            reportStatus = SR.StatementInfo_ViewAltered;
                        else if (tokenValue == "PROCEDURE")
                            reportStatus = SR.StatementInfo_ProcedureAltered;
                        else if (tokenValue == "FUNCTION")
                            reportStatus = SR.StatementInfo_FunctionAltered;
                        else
                            reportStatus = SR.StatementInfo_ObjectAltered;
                    }
                    else
                        reportStatus = string.Empty;
                }

                else if (tokenValue == "DROP")
                {
                    // Unlike CREATE and ALTER, DROP on a kind not listed leaves the template
                    // empty, so only the fallback below can set it.
                    nextToken = lexer.GetNextToken();
                    if (nextToken.Type == TokenType.Identifier)
                    {
                        tokenValue = nextToken.Value.ToString();
                        if (tokenValue == "TABLE")
                            reportStatus = SR.StatementInfo_TableDropped;
                        else if (tokenValue == "VIEW")
                            reportStatus = SR.StatementInfo_ViewDropped;
                        else if (tokenValue == "PROCEDURE")
                            reportStatus = SR.StatementInfo_ProcedureDropped;
                        else if (tokenValue == "FUNCTION")
                            reportStatus = SR.StatementInfo_FunctionDropped;
                        else if (tokenValue == "DATABASE")
                            reportStatus = SR.StatementInfo_DatabaseDropped;
                        else if (tokenValue == "TRIGGER")
                            reportStatus = SR.StatementInfo_TriggerDropped;
                        else if (tokenValue == "TYPE")
                        {
                            if (lexer.GetNextToken().Value.ToString() == "BODY")
                                reportStatus = SR.StatementInfo_TypeBodyDropped;
                            else
                                reportStatus = SR.StatementInfo_TypeDropped;
                        }
                        else if (tokenValue == "PACKAGE")
                        {
                            if (lexer.GetNextToken().Value.ToString() == "BODY")
                                reportStatus = SR.StatementInfo_PackageBodyDropped;
                            else
                                reportStatus = SR.StatementInfo_PackageDropped;
                        }
                    }
                    else
                        reportStatus = string.Empty;
                }

                else if (tokenValue == "GRANT")
                    reportStatus = SR.StatementInfo_GrantSucceeded;
                else if (tokenValue == "REVOKE")
                    reportStatus = SR.StatementInfo_RevokeSucceeded;

                else if (tokenValue == "CALL")
                    reportStatus = string.Empty;
                else
                    reportStatus = string.Empty;
            }
            else
                reportStatus = string.Empty;

            // Fallback for statements with no specific message, such as CALL or an unknown
            // keyword. When records is not negative, it uses a generic success plus affected-rows
            // template and marks the statement as DML, so StatusText formats it with the count.
            if (reportStatus == string.Empty && records >= 0)
            {
                isDml = true;
                reportStatus = SR.StatementInfo_StatementSucceded + ". " + SR.StatementInfo_AffectSucceeded;
            }
        }

        #endregion
    }
}
