/*
 * Records the outcome of one SQL statement from a script and turns it into a status line: its
 * text, how it is classified, its timings, its row count and its error or break flags. Setting
 * StatementText resets the run results. When auto-formatting is on, it also classifies the text by
 * lexing its leading keywords into a status template. StartTiming and FinishTiming work as a pair,
 * and the elapsed value is stored as execute or fetch time according to the mode. StatusText picks
 * a message by priority. ToString adds timings, then either the record count for queries or any
 * appended text for other statements.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Text;
using Devart.Common;
using Devart.Shell.Common.Utils;
using Devart.SytaTor.Data;

namespace Devart.SytaTor
{
	public class StatementInfo
	{
		/// <summary>
		/// Assigning a statement through the property also clears the appended text and drops any
		/// pending timing.
		/// </summary>
		private ISqlStatement		sqlStatement  = null;
		
		private string				statementText      = string.Empty;
		/// <summary>
		/// When false, new non-empty text is not classified, so statusText and isDml keep whatever
		/// the previous text produced.
		/// </summary>
		private bool				autoFormatStatementStatus = true;

		private string				statusText         = string.Empty;
		/// <summary>
		/// Only ToString reads this, and only for non-query statements; AppendStatusText replaces
		/// it rather than accumulating.
		/// </summary>
		private string				textToAppend	   = string.Empty;

		private bool				isQuery            = false;
		private bool				isDml              = false;
		private bool				simpleQuery        = true;
		private double				executeTime        = 0.0;
		private double				fetchTime          = 0.0;
		/// <summary>
		/// A negative value hides row counts: StatusText needs records &gt; -1, and ToString and
		/// the classification fallback need records &gt;= 0.
		/// </summary>
		private int					records            = 0;
		private bool				hasError           = false;
		private bool				userBreak          = false;
		
		private bool				distinctDmlStatus  = true;
		
		private System.Drawing.Point scriptPosition;
		private int sqlStatementIndex = 0;
		private bool				isTimingStarted    = false;
		/// <summary>
		/// Start mark from MiscUtils.StartTiming; it only means something while isTimingStarted is
		/// true.
		/// </summary>
		private	long				currentTiming      = 0;

		public string StatementText
		{
			get
			{
				return statementText;
			}
			set
			{
				// Assigning the same text again leaves the previous results intact.
				if (statementText != value)
				{
					statementText = value;
					if (!string.IsNullOrEmpty(statementText))
					{
						if (autoFormatStatementStatus)
							UpdateStatementStatus();
					}
					else
					{
						statusText = string.Empty;
						isDml = false;
					}
					// These results are cleared after classification runs, so
					// UpdateStatementStatus still sees the old records value when it checks
					// records >= 0.
					isQuery = false;
					executeTime = 0.0;
					fetchTime = 0.0;
					records = 0;
					hasError = false;
					userBreak = false;
					this.sqlStatementIndex = 0;
				}
			}
		}
		public bool AutoFormatStatementStatus
		{
			get
			{
				return autoFormatStatementStatus;
			}
			set
			{
				autoFormatStatementStatus = value;
			}
		}

		public System.Drawing.Point ScriptPosition
		{
			get
			{
				return scriptPosition;
			}
			set
			{
				scriptPosition = value;
			}
		}

		public ISqlStatement SqlStatement
		{
			get
			{
				return sqlStatement;
			}
			set
			{
				sqlStatement = value;
				textToAppend = String.Empty;
				// Drops a start mark left by the previous statement, so FinishTiming records
				// nothing until StartTiming is called again.
				isTimingStarted = false;
			}
		}

		public int SqlStatementIndex
		{
			get
			{
				return sqlStatementIndex;
			}
			set
			{
				sqlStatementIndex = value;
			}
		}

		public bool SimpleQuery
		{
			get
			{
				return simpleQuery;
			}
			set
			{
				simpleQuery = value;
			}
		}

		public string StatusText
		{
			get
			{
				// Priority runs user break, then error, then open query, then the classified
				// template, then a generic message.
				if (userBreak)
					return SR.StatementInfo_UserBreak;
				if (hasError)
					return SR.StatementInfo_ExecuteFailed;
				if (isQuery)
					return SR.StatementInfo_QueryOpened;
                if (!string.IsNullOrEmpty(statusText) && records > -1)
				{
					if (isDml)
					{
						String row;
						if (records == 1)
							row = SR.StatementInfo_Row;
						else
							row = SR.StatementInfo_Rows;
						// The template gets the count and the singular or plural word as
						// arguments; for example records = 1 selects the singular word and records
						// = 3 the plural.
						return String.Format(System.Globalization.CultureInfo.CurrentCulture, statusText, records, row);
					}
					else
						return statusText;
				}
				if (isDml)
					return SR.StatementInfo_DmlSucceded;
				return SR.StatementInfo_StatementSucceded;
			}
		}

		public bool HasError
		{
			get
			{
				return hasError;
			}
			set
			{
				hasError = value;
			}
		}

		public bool IsQuery
		{
			get
			{
				return isQuery;
			}
			set
			{
				isQuery = value;
			}
		}

		public double ExecuteTime
		{
			get
			{
				return executeTime;
			}
		}

		public double FetchTime
		{
			get
			{
				return fetchTime;
			}
		}

		public int Records
		{
			get
			{
				return records;
			}
			set
			{
				records = value;
			}
		}

		public bool UserBreak
		{
			get
			{
				return userBreak;
			}
			set
			{
				userBreak = value;
			}
		}

		public bool DistinctDmlStatus
		{
			get
			{
				return distinctDmlStatus;
			}
			set
			{
				// The text is reclassified only when the flag actually changes, and this happens
				// even if auto-formatting is off.
				bool update = !(distinctDmlStatus == value);
				distinctDmlStatus = value;
				if (update)
					UpdateStatementStatus();
			}
		}

		public void StartTiming()
		{
			// A second start is ignored, so the first start mark wins until FinishTiming runs.
			if (isTimingStarted)
				return;
			currentTiming = MiscUtils.StartTiming();
			isTimingStarted = true;
		}

		public void FinishTiming(TimingMode mode)
		{
			if (!isTimingStarted)
				return;
			isTimingStarted = false;

			// Rounded to three decimals; a mode other than Fetch or Execute discards the
			// measurement.
			double finishTiming = Math.Round(MiscUtils.FinishTiming(currentTiming), 3);
			if (mode == TimingMode.Fetch)
				fetchTime = finishTiming;
			else if (mode == TimingMode.Execute)
				executeTime = finishTiming;
		}

		public void AppendStatusText(string text)
		{
			// Replaces any earlier appended text instead of adding to it.
			textToAppend = text;
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder(256);
			builder.Append(StatusText);
			builder.Append(' ');

			if (isQuery)
			{
				double totalTime = executeTime + fetchTime;
				// Times below 1E-3 show as unknown; after rounding, a raw 0.0004 becomes 0.0 and
				// is shown as unknown, while 0.001 is printed.
				builder.AppendFormat(SR.StatementInfo_QueryTime, 
										(totalTime < 1E-3) ? SR.StatementInfo_UnknownTime : 
										(Object)totalTime, 
										(executeTime < 1E-3) ? SR.StatementInfo_UnknownTime : 
										(Object)executeTime, 
										(fetchTime < 1E-3) ? SR.StatementInfo_UnknownTime : 
										(Object)fetchTime);
				// A negative record count leaves out the selected-records line.
				if (records >= 0)
				{
					builder.Append("\r\n");
					builder.AppendFormat(SR.StatementInfo_RecordsSelected, records);
				}
			}
			else
			{
				// Non-query statements show only the execute time, then the appended text, if any.
				builder.AppendFormat(SR.StatementInfo_ExecuteTime, 
					(executeTime < 1E-3) ? SR.StatementInfo_UnknownTime : 
					(Object)executeTime);
				builder.Append(textToAppend);
			}
			return builder.ToString();
		}

		private void UpdateStatementStatus()
		{
			// isDml and the status are cleared first so a previous classification cannot carry
			// over to the new text.
			isDml = false;
			statusText = string.Empty;
			// Whitespace and comments are skipped, so a leading comment does not stop the first
			// keyword from being found.
			Lexer lexer = new Lexer(statementText, 
									LexerBehavior.SkipWhiteSpace | 
									LexerBehavior.SkipComment   | 
									LexerBehavior.SkipSpecialComment);
			Devart.Common.Token token = lexer.GetNextToken();
			
			if (token.Type == TokenType.Word)
			{
				Devart.Common.Token token2;
				string text0 = token.Value.ToString();
				
				// SELECT sets a status but not isDml; query state is tracked by isQuery, which the
				// StatusText getter checks earlier.
				if (text0 == "SELECT")
					statusText = SR.StatementInfo_QueryOpened; 
				else if (text0 == "INSERT")
				{
					isDml = true;
					statusText = (distinctDmlStatus) ? SR.StatementInfo_InsertSucceeded : 
						SR.StatementInfo_AffectSucceeded;
				}
				else if (text0 == "UPDATE")
				{
					isDml = true;
					statusText = (distinctDmlStatus) ? SR.StatementInfo_UpdateSucceeded : 
						SR.StatementInfo_AffectSucceeded;
				}
				else if (text0 == "DELETE")
				{
					isDml = true;
					statusText = (distinctDmlStatus) ? SR.StatementInfo_DeleteSucceeded : 
						SR.StatementInfo_AffectSucceeded;
				}
				else if (text0 == "CREATE")
				{
					token2 = lexer.GetNextToken();
					if (token2.Type == TokenType.Word)
					{
						text0 = token2.Value.ToString();
                        // For CREATE OR REPLACE VIEW, the token after REPLACE becomes text0, so it
                        // reports a created view just as CREATE VIEW does.
                        if (text0 == "OR")
                        {
                            token2 = lexer.GetNextToken();
                            if(token2.Value.ToString() == "REPLACE")
                                text0 = lexer.GetNextToken().Value.ToString();
                            else
                            {
                                statusText = string.Empty;
                            }
                        }

						if (text0 == "TABLE")
							statusText = SR.StatementInfo_TableCreated;
						else if (text0 == "INDEX")
							statusText = SR.StatementInfo_IndexCreated;
						else if (text0 == "VIEW")
							statusText = SR.StatementInfo_ViewCreated;
						else if (text0 == "PROCEDURE")
							statusText = SR.StatementInfo_ProcedureCreated;
						else if (text0 == "FUNCTION")
							statusText = SR.StatementInfo_FunctionCreated;
						else if (text0 == "DATABASE")
							statusText = SR.StatementInfo_DatabaseCreated;
						else if (text0 == "TRIGGER")
							statusText = SR.StatementInfo_TriggerCreated;
						else if (text0 == "TYPE")
						{
							// One extra token is read so that TYPE BODY reports differently from a
							// plain TYPE.
							if (lexer.GetNextToken().Value.ToString() == "BODY")
								statusText = SR.StatementInfo_TypeBodyCreated;
							else
								statusText = SR.StatementInfo_TypeCreated;
						}
						else if (text0 == "PACKAGE")
						{
							if (lexer.GetNextToken().Value.ToString() == "BODY")
								statusText = SR.StatementInfo_PackageBodyCreated;
							else
								statusText = SR.StatementInfo_PackageCreated;
						}
						else
							statusText = SR.StatementInfo_ObjectCreated;
					}
					else
						statusText = string.Empty;
				}
				else if (text0 == "ALTER")
				{
					token2 = lexer.GetNextToken();
					if (token2.Type == TokenType.Word)
					{
						text0 = token2.Value.ToString();
						if (text0 == "TABLE")
							statusText = SR.StatementInfo_TableAltered;
						else if (text0 == "VIEW")
							statusText = SR.StatementInfo_ViewAltered;
						else if (text0 == "PROCEDURE")
							statusText = SR.StatementInfo_ProcedureAltered;
						else if (text0 == "FUNCTION")
							statusText = SR.StatementInfo_FunctionAltered;
						else
							statusText = SR.StatementInfo_ObjectAltered;
					}
					else
						statusText = string.Empty;
				}
				else if (text0 == "DROP")
				{
					token2 = lexer.GetNextToken();
					if (token2.Type == TokenType.Word)
					{
						// Unlike CREATE and ALTER, DROP of an unlisted object kind sets no status
						// here, so it reaches the fallback below.
						text0 = token2.Value.ToString();
						if (text0 == "TABLE")
							statusText = SR.StatementInfo_TableDropped;
						else if (text0 == "VIEW")
							statusText = SR.StatementInfo_ViewDropped;
						else if (text0 == "PROCEDURE")
							statusText = SR.StatementInfo_ProcedureDropped;
						else if (text0 == "FUNCTION")
							statusText = SR.StatementInfo_FunctionDropped;
						else if (text0 == "DATABASE")
							statusText = SR.StatementInfo_DatabaseDropped;
						else if (text0 == "TRIGGER")
							statusText = SR.StatementInfo_TriggerDropped;
						else if (text0 == "TYPE")
						{
							if (lexer.GetNextToken().Value.ToString() == "BODY")
								statusText = SR.StatementInfo_TypeBodyDropped;
							else
								statusText = SR.StatementInfo_TypeDropped;
						}
						else if (text0 == "PACKAGE")
						{
							if (lexer.GetNextToken().Value.ToString() == "BODY")
								statusText = SR.StatementInfo_PackageBodyDropped;
							else
								statusText = SR.StatementInfo_PackageDropped;
						}
					}
					else
						statusText = string.Empty;
				}
				else if (text0 == "GRANT")
					statusText = SR.StatementInfo_GrantSucceeded;
				else if (text0 == "REVOKE")
					statusText = SR.StatementInfo_RevokeSucceeded;
				else if (text0 == "CALL")
					statusText = string.Empty;
				else
					statusText = string.Empty;
			}
			else
				statusText = string.Empty;

            // Any statement left without a status here, such as CALL or an unrecognised keyword,
            // becomes DML with a generic template when records >= 0; StatusText then formats it
            // with the row count.
            if (statusText == string.Empty && records >= 0)
            {
                isDml = true;
                statusText = SR.StatementInfo_StatementSucceded + ". " + SR.StatementInfo_AffectSucceeded;
            }
        }
    }
}
