/*
 * Rewrites MySQL command text and turns it into encoded statement buffers. The paging constructor
 * takes the command's SQL, lets ApplyPaging splice a "limit offset,count" clause into SELECT
 * statements or rewrite an existing LIMIT, and turns statement building on. Each call to
 * GetStatementBytesWithType resumes at the stored position and scans one statement while tracking
 * quotes and comments. It replaces parameter marks with literal values or "?" placeholders and
 * returns a zero-terminated byte buffer, or null once the text is used up. Reset rewinds the
 * cursor and reloads the pending parameter list that CheckMissingParameters checks after the last
 * statement. With building off, the same scan only collects the parameters the text refers to and
 * stores them on the command.
 */
using System;
using System.Globalization;
using System.IO;
using System.Collections;
using System.Data;
using System.Data.SqlTypes;
using System.Text;
using Devart.Data.MySql.Devart.Data.MySql98838;
using Devart.Common;
namespace Devart.Data.MySql
{
	/// <summary>
	/// Holds one command's SQL and a cursor into it; the text may be rewritten once by the paging
	/// constructor and is then read statement by statement.
	/// </summary>
	internal class SqlStatementPreparer
	{
		/// <summary>
		/// Supplies the SQL, the parameter collection, the encoding and the connection used while
		/// scanning.
		/// </summary>
		private MySqlCommand command;
		/// <summary>
		/// Copy of the command's parameters made by Reset; each parameter met in the text is
		/// removed, so what is left at the end was never referenced.
		/// </summary>
		private ArrayList pendingParameters;
		/// <summary>
		/// Index in sql where the next GetStatementBytesWithType call starts scanning; it is set
		/// past the terminator of the statement just returned.
		/// </summary>
		private int position;
		/// <summary>
		/// Count of '?' marks seen since Reset; the n-th mark is named "Param"+n and bound to the
		/// parameter at index n-1.
		/// </summary>
		private int unnamedParameterIndex;
		/// <summary>
		/// Rows per page and first row, spliced into SELECT text by ApplyPaging.
		/// </summary>
		private int rowLimit;
		private int rowOffset;
		/// <summary>
		/// True only after the paging constructor; when false, scanning records parameters on the
		/// command instead of producing bytes.
		/// </summary>
		private bool buildStatements;
		/// <summary>
		/// When true, parameter marks become "?" and the parameters are returned in paramsInQuery
		/// instead of being written as literals.
		/// </summary>
		private bool prepareOnServer;
		private string sql;
		/// <summary>
		/// Set when a CREATE or ALTER statement defines a procedure, function, trigger or event or
		/// names a definer; the whole text is then returned as one buffer and later calls return
		/// null.
		/// </summary>
		private bool wholeScript;
		/// <summary>
		/// Name of a parameter used as a LIMIT value in NoValue mode, with any leading ':' removed;
		/// CheckMissingParameters returns quietly when it finds it.
		/// </summary>
		private string limitParameterName;
		/// <summary>
		/// Statement terminator, changed by DELIMITER lines and kept across calls until Reset.
		/// </summary>
		private string currentTerminator = ";";
		/// <summary>
		/// Passed as the limit, this makes ApplyPaging run with zero offset and count, write "0"
		/// for existing LIMIT values and leave non-SELECT text alone instead of throwing.
		/// </summary>
		public const int NoValue = -1;
		/// <summary>
		/// Keeps buildStatements false, so scans only gather parameters.
		/// </summary>
		public SqlStatementPreparer(MySqlCommand scriptParams, string content)
		{
			this.command = scriptParams;
			this.sql = content;
		}
		/// <summary>
		/// Example: limit 10 and offset 20 turn "select * from t" into "select * from t limit
		/// 20,10"; a limit of 0 skips the rewrite entirely.
		/// </summary>
		public SqlStatementPreparer(MySqlCommand scriptParams, bool useDefaultParams, int limit, int offset)
		{
			this.command = scriptParams;
			this.prepareOnServer = useDefaultParams;
			this.rowLimit = limit;
			this.rowOffset = offset;
			this.sql = scriptParams.GetCommandSql();
			// NoValue zeroes both fields before paging, so any appended clause reads "limit 0,0".
			if (limit != 0)
			{
				if (limit == NoValue)
				{
					this.rowLimit = 0;
					this.rowOffset = 0;
				}
				ApplyPaging(limit == NoValue);
			}
			this.buildStatements = true;
		}
		/// <summary>
		/// Computes the text that replaces an existing LIMIT offset: in NoValue mode "0"; for a
		/// numeric token (kind e, built from all-digit text) the page offset plus the old value, so
		/// "30" with offset 20 gives "50"; any other token is written back unchanged.
		/// </summary>
		private string FormatOffsetToken(StatementToken token, bool nullForDefaultParams)
		{
			if (nullForDefaultParams)
				return "0";
			if (token.bly == TokenKind.e)
				return (rowOffset + int.Parse(token.b.ToString())).ToString();
			return token.b.ToString();
		}
		/// <summary>
		/// Computes the text that replaces an existing LIMIT count. A numeric count is cut so the
		/// page stays inside the old window: old 100, offset 20, rowLimit 10 gives 10 because 10
		/// &gt; 80 is false; old 25 gives 25-20=5; old 5 gives -15, clamped to 0.
		/// </summary>
		private string FormatLimitToken(StatementToken token, bool executeForDefaultParams)
		{
			if (executeForDefaultParams)
			{
				// In NoValue mode a named count token has its name recorded so
				// CheckMissingParameters does not report that parameter.
				if (token.bly == TokenKind.d)
				{
					this.limitParameterName = (string)token.b;
					if (this.limitParameterName[0] == ':')
						this.limitParameterName = this.limitParameterName.Remove(0, 1);
				}
				return "0";
			}
			if (token.bly == TokenKind.e)
			{
				int limit = int.Parse(token.b.ToString());
				if (rowLimit > (limit - rowOffset))
				{
					limit -= rowOffset;
					if (limit < 0)
						limit = 0;
				}
				else
					limit = rowLimit;
				return limit.ToString();
			}
			return token.b.ToString();
		}
		/// <summary>
		/// Single pass over the text, one statement at a time, without a separate tokenizer. A
		/// leading SELECT that has no LIMIT gets " limit offset,count" appended before its ';' or
		/// the end of the text, or inserted before FOR UPDATE or LOCK. An existing LIMIT n, LIMIT
		/// a,b or LIMIT b OFFSET a is rewritten in place. Subqueries in parentheses are skipped. A
		/// non-SELECT statement throws unless executeForDefaultParams is set. Every insert or
		/// replace shifts index by the change in length, so the scan stays on the same logical
		/// character.
		/// </summary>
		private void ApplyPaging(bool executeForDefaultParams)
		{
			int index = 0;
			char ch = '\0';
			// Lexer state shared with GetStatementBytesWithType: '\0' outside literals and
			// comments, the quote character inside a quoted literal, '-' in a line comment, '*' in
			// a block comment, '\\' right after a backslash, with prevQuotes holding the state to
			// restore.
			char chPrev = '\0';
			char prevQuotes = chPrev;
			string script = this.sql;
			int scriptSize = script != null ? script.Length : 0;
			int tokenStart = -1;
			bool tokenStarted = false;
			bool tokenIsNumber = true;
			bool isTokenChar = false;
			// True when the previous character was whitespace, '(' or the end of a block comment,
			// so keywords match only at a word start.
			bool writeWhiteSpace = true;
			// Stays true until the first visible character of a statement; a SELECT seen while it
			// is true is the statement's leading SELECT.
			bool allowIdentifier = true;
			bool isSelect = false;
			// Becomes true once the statement has content; at the statement's end it decides
			// between appending a limit and throwing for non-SELECT text.
			bool tokenFettch = false;
			bool examineFound = false;
			// Set by FOR UPDATE or LOCK in a SELECT so the limit is inserted in front of that
			// clause rather than at the end.
			bool isPossibleToLimit = false;
			// While skipping, only parentheses are counted; braces returning to 0 ends the nested
			// SELECT.
			bool skipingStatement = false;
			int braces = 0;
			bool unionFound = false;
			bool addParenthesis = false;

			// First LIMIT value, then either the comma token or the OFFSET keyword token; a third
			// value completes the pair and triggers the rewrite.
			object limitToken1 = null;
			object limitToken2 = null;

			// Runs once past the end, with ch still holding the last character, so the final
			// statement gets the same end-of-statement handling as one ending in ';'.
			while (index <= scriptSize)
			{
				if (index < scriptSize)
				{
					ch = script[index];
					isTokenChar = char.IsLetterOrDigit(ch) || ch == '?' || ch == ':' || ch == '@';
					// The character after a backslash is taken as literal, and the quote or
					// comment state from before the backslash comes back.
					if (chPrev == '\\')
						chPrev = prevQuotes;
					else
					{
						switch (ch)
						{
							case '\n':
							case '\r':
								writeWhiteSpace = true;
								// A line break ends a line comment.
								if (chPrev == '-')
									chPrev = '\0';
								break;
							case '-':
								// "--" starts a line comment only outside literals and comments;
								// '#' does the same below.
								if (chPrev == '\0' && (index + 1) < scriptSize && script[index + 1] == '-')
									chPrev = '-';
								break;
							case '#':
								if (chPrev == '\0')
									chPrev = '-';
								break;
							case '/':
								if (chPrev == '\0' && index + 1 < scriptSize && script[index + 1] == '*')
									chPrev = '*';
								break;
							case '`':
								if (chPrev == '`')
									chPrev = '\0';
								else if (chPrev == '\0')
									chPrev = '`';
								break;
							case '"':
							case '\'':
								if (chPrev == '\0')
									chPrev = ch;
								else if (chPrev == ch)
									chPrev = '\0';
								break;
							case '*':
								if (chPrev == '*' && (index + 1) < scriptSize && script[index + 1] == '/')
								{
									chPrev = '\0';
									writeWhiteSpace = true;
								}
								break;
							case '\\':
								prevQuotes = chPrev;
								chPrev = '\\';
								break;
							case '(':
								writeWhiteSpace = true;
								// '(' right after UNION marks the following SELECT as
								// parenthesized, so it is skipped as a unit.
								if (chPrev == '\0' && unionFound)
									addParenthesis = true;

								if (chPrev == '\0' && skipingStatement) 
									braces++;
								break;
							case 'L':
							case 'l':
								// LIMIT is accepted only at a word start, outside skipped
								// subqueries, with no identifier character on either side and not
								// at position 0. index jumps to its last letter and tokenStart
								// turns on collection of its values, which also stops a second
								// limit from being appended.
								if (writeWhiteSpace && !skipingStatement && tokenStart == -1 && chPrev == '\0' && (index + 5 < scriptSize) && (index > 0))
								{
									if ((script[index + 1] == 'i' || script[index + 1] == 'I') && (script[index + 2] == 'm' || script[index + 2] == 'M') && (script[index + 3] == 'i' || script[index + 3] == 'I') && (script[index + 4] == 't' || script[index + 4] == 'T'))
									{
										char nextCh = script[index + 5];
										char prevCh = script[index - 1];
										if (!(char.IsDigit(nextCh) || char.IsLetter(nextCh) || (nextCh == '_') || char.IsDigit(prevCh) || char.IsLetter(prevCh) || (prevCh == '_')))
										{
											index += 4;
											tokenStart = index;
											isTokenChar = false;
											tokenFettch = false;
										}
									}
								}

								// "lock" as a whole word inside a SELECT marks the insertion point
								// for the limit.
								if ((writeWhiteSpace && chPrev == '\0' && (index + 4 < scriptSize) && (script[index + 1] == 'o' || script[index + 1] == 'O') && (script[index + 2] == 'c' || script[index + 2] == 'C') && (script[index + 3] == 'k' || script[index + 3] == 'K') && !(char.IsLetterOrDigit(script[index + 4]) || (script[index + 4] == '_'))) && isSelect)
									isPossibleToLimit = true;

								writeWhiteSpace = false;
								break;
							case 'S':
							case 's':
								if (writeWhiteSpace && !skipingStatement && chPrev == '\0' && (index + 5 < scriptSize))
								{
									if ((script[index + 1] == 'e' || script[index + 1] == 'E') && (script[index + 2] == 'l' || script[index + 2] == 'L') && (script[index + 3] == 'e' || script[index + 3] == 'E') && (script[index + 4] == 'c' || script[index + 4] == 'C') && (script[index + 5] == 't' || script[index + 5] == 'T'))
									{
										// The statement's first SELECT turns on paging; a SELECT
										// after UNION continues it, skipping the branch when it is
										// in parentheses; any other SELECT is a subquery and is
										// skipped until its parentheses balance, with braces
										// starting at 1 because its '(' came before skipping
										// began.
										if (allowIdentifier) 
										{
											isSelect = true;
											tokenFettch = true;
										}
										else if (unionFound)
										{
											unionFound = false;
											tokenFettch = true;

											if (addParenthesis)
											{
												skipingStatement = true;
												braces++;
												addParenthesis = false;
											}
										}
										else
										{
											skipingStatement = true;
											braces++;
										}
										// Moves index to the 't' of SELECT; the loop's index++
										// then steps past the keyword.
										index += 5;
									}
								}

								writeWhiteSpace = false;
								break;
							case 'U':
							case 'u':
								if (writeWhiteSpace && !skipingStatement && chPrev == '\0' && (index + 5 < scriptSize))
								{
									if ((script[index + 1] == 'n' || script[index + 1] == 'N') && (script[index + 2] == 'i' || script[index + 2] == 'I') && (script[index + 3] == 'o' || script[index + 3] == 'O') && (script[index + 4] == 'n' || script[index + 4] == 'N'))
									{
										// Only a marker; the SELECT that follows decides how the
										// union branch is handled.
										unionFound = true;
										index += 4;
									}
								}

								writeWhiteSpace = false;
								break;
							case 'F':
							case 'f':
								// "for" counts only when IsKeywordAt finds UPDATE after it, past
								// spaces and block comments.
								if ((writeWhiteSpace && chPrev == '\0' && (index + 3 < scriptSize) && (script[index + 1] == 'o' || script[index + 1] == 'O') && (script[index + 2] == 'r' || script[index + 2] == 'R') && !(char.IsLetterOrDigit(script[index + 3]) || (script[index + 3] == '_'))) && isSelect && IsKeywordAt(script, index + 3, "UPDATE", true))
									isPossibleToLimit = true;
								writeWhiteSpace = false;
								break;
							case 'P':
							case 'p':
								// A PROCEDURE clause in a SELECT ends select handling: isSelect
								// and tokenFettch go false and tokenStart is moved, so at the
								// statement's end neither a limit is added nor an error thrown.
								if (writeWhiteSpace && chPrev == '\0' && (index + 9 < scriptSize) && (script[index + 1] == 'r' || script[index + 1] == 'R') && (script[index + 2] == 'o' || script[index + 2] == 'O') && (script[index + 3] == 'c' || script[index + 3] == 'C') && (script[index + 4] == 'e' || script[index + 4] == 'E') && (script[index + 5] == 'd' || script[index + 5] == 'D') && (script[index + 6] == 'u' || script[index + 6] == 'U') && (script[index + 7] == 'r' || script[index + 7] == 'R') && (script[index + 8] == 'e' || script[index + 8] == 'E') && !(char.IsLetterOrDigit(script[index + 9]) || (script[index + 9] == '_')) && isSelect)
								{
									tokenStart = index + 1;
									isSelect = false;
									tokenFettch = false;
								}
								writeWhiteSpace = false;
								break;
							case 'E':
							case 'e':
								// After "examined" in a SELECT, the following value is collected
								// like a LIMIT value but then thrown away (see examineFound below)
								// instead of being rewritten.
								if (writeWhiteSpace && chPrev == '\0' && (index + 8 < scriptSize) && (script[index + 1] == 'x' || script[index + 1] == 'X') && (script[index + 2] == 'a' || script[index + 2] == 'A') && (script[index + 3] == 'm' || script[index + 3] == 'M') && (script[index + 4] == 'i' || script[index + 4] == 'I') && (script[index + 5] == 'n' || script[index + 5] == 'N') && (script[index + 6] == 'e' || script[index + 6] == 'E') && (script[index + 7] == 'd' || script[index + 7] == 'D') && !(char.IsLetterOrDigit(script[index + 8]) || (script[index + 8] == '_')) && isSelect)
								{
									index += 7;
									tokenStart = index;
									isTokenChar = false;
									tokenFettch = false;
									examineFound = true;
								}
								writeWhiteSpace = false;
								break;
							default:
								writeWhiteSpace = char.IsWhiteSpace(ch) || char.IsControl(ch) || ch == '(';
								// The first visible character outside comments shows that a later
								// SELECT is not the statement's leading one.
								if (allowIdentifier && !char.IsWhiteSpace(ch) && !char.IsControl(ch) && chPrev != '-' && chPrev != '*' && ch != '(')
									allowIdentifier = false;

								if (skipingStatement)
								{
									if (ch == '(' && chPrev == '\0')
										braces++;
									if (ch == ')' && chPrev == '\0')
										braces--;

									// Reaching depth 0 ends the skip, and tokenStart is cleared so
									// the outer statement's scan goes on normally.
									if (braces == 0)
									{
										skipingStatement = false;
										tokenStart = -1;
									}
								}
								break;
						}
					}
				}

				// Inside a skipped subquery none of the limit logic runs.
				if (skipingStatement)
				{
					index++;
					continue;
				}

				// Only an unquoted ';' ends a statement here; a DELIMITER-defined terminator is
				// not considered.
				bool lastToken = index == scriptSize || (ch == ';' && chPrev == '\0');

				// The first visible character of a statement marks it as having content, unless a
				// LIMIT value is being collected.
				if (!lastToken && !tokenFettch && tokenStart == -1 && chPrev != '-' && chPrev != '*' && !char.IsWhiteSpace(ch) && !char.IsControl(ch)) 
					tokenFettch = true;
				if (isPossibleToLimit)
				{
					// Example: "select * from t for update" becomes "select * from t  limit 20,10
					// for update". The scan then resumes past the inserted text and the 'f', and
					// with isSelect false no second limit is added at the end.
					if (index != 0)
					{
						string limitText = " limit " + rowOffset.ToString() + "," + rowLimit.ToString() + " ";
						tokenStart = index + 1;
						script = script.Insert(index,limitText);
						scriptSize = script.Length;
						index += limitText.Length + 1;
					}

					isSelect = false;
					tokenFettch = false;
					isPossibleToLimit = false;
				}
				else
				{
					// LIMIT values are collected after LIMIT in a SELECT (tokenStart set), while a
					// word is being read, or at the statement's end.
					if ((isSelect && chPrev == '\0' && tokenStart != -1) || tokenStarted || lastToken)
					{
						if (ch == ',' && !lastToken)
						{
							if (limitToken1 == null)
							{
								// All-digit text becomes a numeric token of kind e; text holding
								// ':', '?' or '@' becomes a named token of kind d.
								string number = script.Substring(tokenStart, index - tokenStart);
								if (tokenIsNumber)
									limitToken1 = new StatementToken(TokenKind.e, Convert.ToInt32(number), -1, tokenStart, index, -1, -1);
								else
									limitToken1 = new StatementToken(TokenKind.d, number, -1, tokenStart, index, -1, -1);
								tokenStart = -1;
								tokenStarted = false;
								tokenIsNumber = true;
							}

							// The comma token carries 1004; any other separator, the OFFSET token
							// built with 157, makes the pair reversed.
							limitToken2 = new StatementToken(TokenKind.a, ',', 1004, -1, -1, -1, -1);
							tokenStart = index;
						}
						else if (!isTokenChar || lastToken)
						{
							// Before a word starts, tokenStart just follows the scan, so the word
							// is measured from the character right after it.
							if (!tokenStarted)
								tokenStart = index;
							else if (examineFound)
							{
								examineFound = false;
								tokenStart = -1;
								tokenFettch = false;
								tokenStarted = false;
							}
							else if (limitToken1 == null)
							{
								string number = script.Substring(tokenStart, index - tokenStart);
								if (tokenIsNumber)
									limitToken1 = new StatementToken(TokenKind.e, Convert.ToInt32(number), -1, tokenStart, index, -1, -1);
								else
									limitToken1 = new StatementToken(TokenKind.d, number, -1, tokenStart, index, -1, -1);

								// A single value that ends the statement, as in "limit 5;", is
								// rewritten in place to "offset,count", for example "20,0" with
								// offset 20 and rowLimit 10.
								if (lastToken)
								{
									StatementToken limitToken = (StatementToken)limitToken1;
									string limitText = rowOffset.ToString() + "," + this.FormatLimitToken(limitToken, executeForDefaultParams);

									script = script.Remove(limitToken.d, limitToken.e - limitToken.d);
									script = script.Insert(limitToken.d, limitText);
									limitToken1 = null;

									index += script.Length - scriptSize;
									scriptSize = script.Length;

									tokenStart = -1;
									tokenFettch = false;
								}

								tokenStarted = false;
								tokenIsNumber = true;
							}
							else if (limitToken2 == null)
							{
								string keyWord = script.Substring(tokenStart, index - tokenStart);
								if (!SqlStringHelper.b(keyWord, "offset", true))
								{
									StatementToken limitToken = (StatementToken)limitToken1;
									string limitText = rowOffset.ToString() + "," + this.FormatLimitToken(limitToken, executeForDefaultParams);

									script = script.Remove(limitToken.d, limitToken.e - limitToken.d);
									script = script.Insert(limitToken.d, limitText);

									index += script.Length - scriptSize;
									scriptSize = script.Length;

									tokenStart = -1;
									tokenFettch = false;
									tokenStarted = false;
									limitToken1 = null;
									tokenIsNumber = true;
								}
								else
								{
									limitToken2 = new StatementToken(TokenKind.c, keyWord, 157, tokenStart, index, -1, -1);
									tokenStarted = false;
									tokenIsNumber = true;
								}

							}
							else
							{
								string number = script.Substring(tokenStart, index - tokenStart);
								object limitToken = null;
								if (tokenIsNumber)
									limitToken = new StatementToken(TokenKind.e, Convert.ToInt32(number), -1, tokenStart, index, -1, -1);
								else
									limitToken = new StatementToken(TokenKind.d, number, -1, tokenStart, index, -1, -1);

								// In "LIMIT a,b" the offset comes first; in "LIMIT b OFFSET a" it
								// comes second, so revers swaps which token is treated as offset
								// and which as count.
								bool revers = (((StatementToken)limitToken2).c != 1004);
								StatementToken firstToken = (StatementToken)(revers ? limitToken : limitToken1);
								StatementToken secondToken = (StatementToken)(revers ? limitToken1 : limitToken);
								limitToken = null;
								limitToken2 = null;
								limitToken1 = null;
								string strToken1 = this.FormatOffsetToken(firstToken, executeForDefaultParams);
								string strToken2 = this.FormatLimitToken(secondToken, executeForDefaultParams);

								// The later token in the text is replaced first, so the earlier
								// token's stored positions (its d and e members, used here as
								// start and end) are still correct. Example with offset 20 and
								// rowLimit 10: "limit 30,100" becomes "limit 50,10".
								if (revers)
								{
									script = script.Remove(firstToken.d, firstToken.e - firstToken.d);
									script = script.Insert(firstToken.d, strToken1);

									script = script.Remove(secondToken.d, secondToken.e - secondToken.d);
									script = script.Insert(secondToken.d, strToken2);
								}
								else
								{
									script = script.Remove(secondToken.d, secondToken.e - secondToken.d);
									script = script.Insert(secondToken.d, strToken2);

									script = script.Remove(firstToken.d, firstToken.e - firstToken.d);
									script = script.Insert(firstToken.d, strToken1);
								}

								tokenStart = -1;
								tokenStarted = false;
								tokenIsNumber = true;
								index += script.Length - scriptSize;
								scriptSize = script.Length;
								tokenFettch = false;
							}
						}
						else
						{
							if (!tokenStarted)
								tokenStart = index;
							tokenStarted = true;
							// A word stays numeric only while every character is a digit.
							tokenIsNumber = tokenIsNumber && char.IsDigit(ch);
						}
					}

					if (lastToken)
					{
						// Non-SELECT content at a statement's end throws, except in NoValue mode,
						// where the method returns before storing, so sql keeps the text it had
						// before this call.
						if (!isSelect && tokenFettch)
						{
							if (executeForDefaultParams)
								return;
							throw new InvalidOperationException("Paging execute allowed only for select statements.");
						}

						// Adds a limit to a SELECT that had no LIMIT clause; after a trailing line
						// comment a line break comes first so the clause is not part of the
						// comment.
						if (tokenFettch && index != 0)
						{
							string limitText = chPrev == '-' ? "\r\n" : " ";
							limitText += "limit " + rowOffset.ToString() + ","  + rowLimit.ToString();
							script = script.Insert(index, limitText);
							scriptSize = script.Length;
							// Together with the index++ below, this moves index onto the
							// terminator again; it is processed a second time with the flags
							// already reset and changes nothing.
							index += limitText.Length - 1 ;
						}

						// Clears every per-statement flag so the next statement starts fresh.
						allowIdentifier = true;
						isSelect = false;
						tokenFettch = false;
						tokenStart = -1;
						isPossibleToLimit = false;
						skipingStatement = false;
						braces = 0;
					} 

					index++;
				}
			}

			// A first LIMIT value still pending when the scan ends is rewritten in the
			// "offset,count" form.
			if (limitToken1 != null) 
			{
				StatementToken firstToken = (StatementToken)limitToken1;
				string strToken1 = this.rowOffset.ToString() + "," + this.FormatLimitToken(firstToken, executeForDefaultParams);

				script = script.Remove(firstToken.d, firstToken.e - firstToken.d);
				script = script.Insert(firstToken.d, strToken1);
			}

			sql = script;
		}
		/// <summary>
		/// Rewinds to the start of the text and the default ';' terminator. The pending parameter
		/// list is loaded only when building statements and the command has parameters, so
		/// CheckMissingParameters does nothing otherwise.
		/// </summary>
		public void Reset()
		{
			wholeScript = false;
			currentTerminator = ";";
			position = 0;
			unnamedParameterIndex = 0;
			if (buildStatements && command.HasParameters())
				pendingParameters = new ArrayList(command.GetParameterCollection());
			else
				pendingParameters = null;
		}
		/// <summary>
		/// Runs one scan for its side effects only: it advances position and, when not building
		/// statements, stores the parameters found on the command.
		/// </summary>
		public void Execute()
		{
			int num;
			ArrayList list;
			this.GetStatementBytes(out num, out list);
		}
		public byte[] GetStatementBytes(out int statementLength, out ArrayList paramsInQuery)
		{
			ResultOwner outputInfo;
			return this.GetStatementBytesWithInfo(out statementLength, out paramsInQuery, out outputInfo);
		}
		public byte[] GetStatementBytesWithInfo(out int statementLength, out ArrayList paramsInQuery, out ResultOwner outputInfo)
		{
			string declarantion = null;
			return GetStatementBytesWithType(out statementLength, out paramsInQuery, out outputInfo, out declarantion);
		}
		/// <summary>
		/// Scans one statement from position, or several when a streaming connection lets scanning
		/// go on past terminators. Text is copied from index up to each parameter mark, the value's
		/// text and bytes are written after it, and index moves past the mark. The remaining text
		/// is appended, and the buffer ends with a zero byte; statementLength counts bytes up to
		/// and including that zero, and the returned array may be longer.
		/// </summary>
		public byte[] GetStatementBytesWithType(out int statementLength, out ArrayList paramsInQuery, out ResultOwner outputInfo, out string declarantion)
		{
			// After whole-script mode has returned the entire text, every later call returns null.
			if (wholeScript)
			{
				statementLength = 0;
				paramsInQuery = null;
				outputInfo = null;
				declarantion = null;
				return null;
			}

			// default return values
			statementLength = 0;
			paramsInQuery = null;
			outputInfo = null;
			declarantion = null;

			// setup parsing variables
			int index = this.position;
			int scriptIndex = index;
			char chPrev = '\0';
			char prevQuotes = chPrev;
			string script = this.sql;
			int scriptSize = script != null ? script.Length : 0;

			// check if the parser is done
			if (scriptIndex >= scriptSize)
				return null;

			// When true, terminators do not end the call, so consecutive statements go into one
			// buffer; server-side preparation always stops at the first terminator.
			bool hasActiveConnection = command.IsStreamingConnection() && !prepareOnServer;

			bool hasActiveCommand = command.HasParameters();
			ParameterCollection commandParameters = null;
			bool hasMultiSet = false;
			if (command.GetConnection() != null)
			{
				if (command.GetConnection().bc() != null)
				{
					// The flag read from the connection, when present, is passed to
					// FormatDateTime, where it suppresses fractional seconds.
					hasMultiSet = ((ServerDateTimeSupport)command.GetConnection().bc()).ac();
				}
			}

			MemoryStream resultStream;
			Encoding scriptEncoding;
			if (buildStatements)
			{
				resultStream = new MemoryStream();
				paramsInQuery = new ArrayList();
				scriptEncoding = command.GetEncoding();
			}
			else
			{
				resultStream = null;
				scriptEncoding = null;
			}

			// setup parser globals
			bool stmtComplete = true;			
			char tk = '\0';
			// True until the first word of a statement; CREATE, ALTER, UPDATE, INSERT and DELETE
			// are recognized only in that position.
			bool checkFirstTokenAfterStmtComplete = true;
			// Set after CREATE or ALTER so that DEFINER, PROCEDURE, FUNCTION, TRIGGER or EVENT
			// switches to whole-script mode.
			bool checkForDefinition = false;
			// Set by USE or SET NAMES; the argument text is captured for outputInfo, and the call
			// stops at the next terminator even on a streaming connection.
			bool waitChargesetStatement = false;
			int returnValueStart = 0;
			int returnValueEnd = -1;
			bool commentedQuery = false;
			StatementSwitchKind outputType = StatementSwitchKind.a;
			string terminatador = this.currentTerminator;
			// After CREATE, ALTER or SELECT, a word "delimiter " is not taken as a DELIMITER
			// command.
			bool waitForDeclarationStart = false;
			// The first mark fixes the style: '?' for unnamed, ':' for named, with '@' counted as
			// named; mixing the two styles throws.
			char lastParamType = '\0';
			int paramIndex;
			while (scriptIndex < scriptSize)
			{
				// grab the next char to evaluate
				tk = script[scriptIndex];

				// check to see if we're at the end of a statment
				if (this.IsTerminatorAt(scriptIndex, terminatador, tk) && (chPrev == '\0'))
				{
					// A terminator counts only outside literals and comments.
					scriptIndex += terminatador.Length;
					waitForDeclarationStart = false;

					if (buildStatements)
					{
						// Breaking here leaves scriptIndex past the terminator, so the saved
						// position points at the next statement.
						if (!hasActiveConnection || waitChargesetStatement)
							break;
						checkFirstTokenAfterStmtComplete = true;
					}
				}
				else
				{
					bool isWhiteSpace = char.IsWhiteSpace(tk) || char.IsControl(tk);
					stmtComplete = stmtComplete && isWhiteSpace;
					if (chPrev == '\\')
					{
						chPrev = prevQuotes;
					}
					else
					{
						switch (tk)
						{
							case '\n':
							case '\r':
								if (chPrev == '-')
									chPrev = '\0';
								break;
							case '-':
								if (chPrev == '\0' && (scriptIndex + 1) < scriptSize && script[scriptIndex + 1] == '-')
									chPrev = '-';
								break;
							case '#':
								if (chPrev == '\0')
									chPrev = '-';
								break;
							case '/':
								if (chPrev == '\0' && (scriptIndex + 1) < scriptSize && script[scriptIndex + 1] == '*')
								{
									chPrev = '*';
									if ((scriptIndex + 2) < scriptSize && script[scriptIndex + 2] == '!')
										commentedQuery = true;
								}
								break;
							case '`':
								if (chPrev == '`')
									chPrev = '\0';
								else if (chPrev == '\0')
									chPrev = '`';
								break;
							case '"':
							case '\'':
								if (chPrev == '\0')
								{
									chPrev = tk;
								}
								else if (chPrev == tk)
								{
									chPrev = '\0';
								}
								break;
							case '*':
								if (chPrev == '*' && (scriptIndex + 1) < scriptSize && script[scriptIndex + 1] == '/')
								{
									chPrev = '\0';
									if (commentedQuery)
									{
										commentedQuery = false;
										if (waitChargesetStatement)
											returnValueEnd = scriptIndex;
									}
								}
								break;
							case '\\':
								prevQuotes = chPrev;
								chPrev = '\\';
								break;
							case ':':
							case '?':
							case '@':
								if (chPrev == '\0')
									checkFirstTokenAfterStmtComplete = false;
								// An '@' is looked at only when the command has parameters;
								// otherwise "@name" stays in the text unchanged.
								if (chPrev == '\0' && (tk != '@' || hasActiveCommand))
								{
									string paramName;
									// calulate the name of the parameter
									int tokenStart = ++scriptIndex;
									if (tk != '?')
									{
										for (; scriptIndex < scriptSize; scriptIndex++)
										{
											char cCh = SqlStringHelper.a(script[scriptIndex]);
											// check to see if the next char belongs to the identifier
											if (!char.IsLetterOrDigit(cCh)
												&& (cCh != '_' && cCh != '$' && cCh != '.'))
												break;
										}
									}
									// if its not a legitimate variable, then keep parsing
									if (scriptIndex <= tokenStart && tk != '?')
										continue;

									if (tk != '@')
									{
										if (lastParamType == '\0')
											lastParamType = tk == '?' ? tk : ':';
										else if ((tk == '?') != (lastParamType == '?'))
											throw new InvalidOperationException(ErrorMessages.a("NamedUnnamedParameters"));
									}

									switch (tk)
									{
										case '?':
											// Unnamed marks are numbered from 1 and the count
											// continues across calls until Reset.
											paramName = "Param" + (++unnamedParameterIndex);
											break;
										case ':':
											paramName = script.Substring(tokenStart, scriptIndex - tokenStart);
											break;
										case '@':
											// An '@' name keeps its '@'; a ':' name is stored
											// without the colon.
											paramName = script.Substring(tokenStart - 1, scriptIndex - tokenStart + 1);
											break;
										default:
											throw new InvalidOperationException("Invalid parameter mark.");
									}

									// Collection mode: unknown '@' names, and unknown ':' names
									// equal to begin, loop, repeat or while, are skipped; a named
									// parameter is recorded once, but every '?' adds an entry.
									if (!buildStatements)
									{
										paramIndex = command.GetParameterCollection().IndexOf(paramName);
										if (paramIndex == -1 &&
											(tk == '@' || (
												tk == ':' &&
												(paramName.ToLower() == "begin" ||
												 paramName.ToLower() == "loop" ||
												 paramName.ToLower() == "repeat" ||
												 paramName.ToLower() == "while"
												)
												)
											)
											)
											continue;

										// check fir parameter mark mixing
										if (tk == '@')
										{
											if (lastParamType == '\0')
												lastParamType = tk == '?' ? tk : ':';
											else if ((tk == '?') != (lastParamType == '?'))
												throw new InvalidOperationException(ErrorMessages.a("NamedUnnamedParameters"));
										}

										// next check... if the we already have a param definition...
										if (commandParameters == null)
											commandParameters = new ParameterCollection(null);

										if (commandParameters.IndexOf(paramName) != -1 && tk != '?')
											continue;

										CommandParameter newParamInfo;

										// A name the command does not know becomes a new
										// CommandParameter; a known one is taken from the
										// command's collection.
										if (paramIndex == -1)
										{
											newParamInfo = new CommandParameter();
											newParamInfo.ParameterName = paramName;
										}
										else
											newParamInfo = command.GetParameterCollection().a(paramIndex).a();

										commandParameters.a(newParamInfo);
										continue;
									}

									// When building but the command has no parameters, index does
									// not move, so the mark is copied into the output as text.
									if (!hasActiveCommand)
										continue;

									ParameterCollection activeParams = command.GetParameterCollection();
									command.GetDriver();

									CommandParameter activeParam;
									switch (tk)
									{
										case '?':
											// The n-th '?' binds to the parameter at index n-1;
											// too few parameters throws with that index.
											if ((unnamedParameterIndex - 1) < activeParams.Count)
												activeParam = activeParams.a((unnamedParameterIndex - 1));
											else
												throw new InvalidOperationException(string.Format(ErrorMessages.a("ParamIndexMissing"), unnamedParameterIndex - 1));
											break;
										case ':':
											activeParam = activeParams.a(paramName);
											break;
										case '@':
											int idx = activeParams.IndexOf(paramName);
											// An '@' name that is not a parameter stays in the
											// text as a variable.
											if (idx == -1)
												continue;
											activeParam = activeParams.a(idx);
											// handled named and normal parameters
											if (lastParamType == '\0')
												lastParamType = tk == '?' ? tk : ':';
											else if ((tk == '?') != (lastParamType == '?'))
												throw new InvalidOperationException(ErrorMessages.a("NamedUnnamedParameters"));
											break;
										default:
											throw new InvalidOperationException("Invalid parameter mark.");
									}

									// Every referenced parameter is removed, so
									// CheckMissingParameters sees only those never used.
									if (pendingParameters != null)
										pendingParameters.Remove(activeParam);

									object value = activeParam.f();
									byte[] paramBytes = null;
									int paramBytesLength = 0;
									string paramStr;

									// Server preparation writes a "?" placeholder and returns the
									// parameter in text order, so the list matches the
									// placeholders.
									if (prepareOnServer)
									{
										paramStr = "?";
										paramsInQuery.Add(activeParam);
									}
									else if (value == null || Convert.IsDBNull(value))
										paramStr = "NULL";
									else
									{
										INullable nullableValue = value as INullable;
										if (nullableValue != null && nullableValue.IsNull)
											paramStr = "NULL";
										else
										{
											MySqlType sourceType = activeParam.c();
											switch (sourceType)
											{
												case MySqlType.Char:
												case MySqlType.Text:
												case MySqlType.VarChar:
													if (value is MySqlString)
													{
														MySqlString mstr = (MySqlString)value;
														if (mstr.IsNull)
														{
															paramStr = "NULL";
															paramBytes = null;
															break;
														}
														mstr.a(command.GetEncoding());
														paramBytes = CollationHelper.a(mstr.d(), (int)(mstr.Length));
														if (paramBytes == mstr.d())
															paramBytesLength = (int)(mstr.Length);
														else			//if we converted the array, assign the length to this new array
															paramBytesLength = paramBytes.Length;
													}
													else if (value is char[])
													{
														if (command.GetEncoding() != EncodingHelper.DefaultEncoding)
														{
															byte[] ba = command.GetEncoding().GetBytes((char[])value);
															paramBytes = CollationHelper.a(ba, ba.Length);
														}
														else
															paramBytes = CollationHelper.a((char[])value);
														paramBytesLength = paramBytes.Length;
													}
													else if (value is byte[])
													{
														var valueBytes = (byte[])value;
														paramBytesLength = valueBytes.Length;
														paramBytes = CollationHelper.a(valueBytes, paramBytesLength);
														if (paramBytes != valueBytes)			//if we converted the array, assign the length to this new array
															paramBytesLength = paramBytes.Length;
													}
													else
													{
														string stringValue = value.ToString();
														CollationHelper.a(ref stringValue);
														paramBytes = command.GetEncoding().GetBytes(stringValue);
														paramBytesLength = paramBytes.Length;
													}
													paramStr = "'";
													break;
												case MySqlType.Binary:
												case MySqlType.VarBinary:
													if (value is MySqlBinary)
													{
														if (((INullable)value).IsNull)
														{
															paramStr = "NULL";
															paramBytes = null;
															break;
														}
														MySqlBinary mbinary = (MySqlBinary)value;
														byte[] valueBytes = mbinary.b();
														paramBytesLength = valueBytes.Length;
														paramBytes = CollationHelper.a(valueBytes, paramBytesLength);
														//if we converted the array, assign the length to this new array
														if (paramBytes != valueBytes)
															paramBytesLength = paramBytes.Length;															
													}
													else if (value is byte[])
													{
														paramBytes = (byte[])value;
														paramBytes = CollationHelper.a(paramBytes, paramBytes.Length);
														paramBytesLength = paramBytes.Length;
													}
													else
													{
														if (command.GetEncoding() != EncodingHelper.DefaultEncoding)
														{
															byte[] ba = command.GetEncoding().GetBytes(value.ToString());
															paramBytes = CollationHelper.a(ba, ba.Length);
														}
														else
															paramBytes = CollationHelper.bpf(value.ToString());
														paramBytesLength = paramBytes.Length;
													}
													paramStr = "'";
													break;
												case MySqlType.Blob:														
													byte[] paramBlobBytes = null;
													if (value is MySqlBlob)
													{
														if (((INullable)value).IsNull)
														{
															paramStr = "NULL";
															paramBytes = null;
															break;
														}
														paramBlobBytes = ((MySqlBlob)value).d();
														paramBytesLength = (int)(((MySqlBlob)value).Length);
													}
													else
													{
														paramBlobBytes = (byte[])value;
														paramBytesLength = paramBlobBytes.Length;
													}
													paramBytes = CollationHelper.a(paramBlobBytes, paramBytesLength);
													if (paramBytes != paramBlobBytes)			//if we converted the array, assign the length to this new array
														paramBytesLength = paramBytes.Length;
													paramStr = "'";
													break;
												case MySqlType.Geometry:
													// our parameter could just be a byte array.
													byte[] geoBytes = value as byte[];
													if (geoBytes == null && value is MySqlBlob)
													{
														if (((INullable)value).IsNull)
														{
															paramStr = "NULL";
															paramBytes = null;
															break;
														}
														geoBytes = ((MySqlBlob)value).d();
													}

													if (geoBytes != null && geoBytes.Length != 0)
													{
														// The value is copied after four leading zero bytes;
														// a null or empty value becomes the empty literal
														// ''.
														paramBytes = new byte[geoBytes.Length + 4];
														Buffer.BlockCopy(geoBytes, 0, paramBytes, 4, geoBytes.Length);
														paramBytes = CollationHelper.a(paramBytes, paramBytes.Length);
														paramBytesLength = paramBytes.Length;
													}
													paramStr = paramBytes != null ? "'" : "''";
													break;
												case MySqlType.Float:
													float floatVal = Convert.ToSingle(value);
													// Invariant culture keeps '.' as the decimal
													// separator whatever the thread culture; Double uses
													// "r" so the text converts back to the same value.
													paramStr = floatVal.ToString(NumberFormatInfo.InvariantInfo);
													break;
												case MySqlType.Double:
													double doubleVal = Convert.ToDouble(value);
													paramStr = doubleVal.ToString("r", NumberFormatInfo.InvariantInfo);
													break;
												case MySqlType.Decimal:
													if (value is MySqlDecimal)
													{
														if (((INullable)value).IsNull)
														{
															paramStr = "NULL";
															break;
														}
														MySqlDecimal mdecimal = (MySqlDecimal)value;
														paramStr = mdecimal.ToString(NumberFormatInfo.InvariantInfo);
													}
													else
													{
														decimal newdecVal = Convert.ToDecimal(value);
														paramStr = newdecVal.ToString("", NumberFormatInfo.InvariantInfo);
													}
													break;
												case MySqlType.Date:
													if (value is MySqlDateTime)
													{
														if (((INullable)value).IsNull)
														{
															paramStr = "NULL";
															break;
														}
														paramStr = "'" + FormatDateTime((MySqlDateTime)value, MySqlType.Date, hasMultiSet, (int)activeParam.Scale) + "'";
													}
													else
													{
														paramStr = "'";
														paramStr += ((DateTime)value).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);
														paramStr += "'";
													}
													break;
												case MySqlType.DateTime:
													if (value is MySqlDateTime)
													{
														if (((INullable)value).IsNull)
														{
															paramStr = "NULL";
															break;
														}
														paramStr = "'" + FormatDateTime((MySqlDateTime)value, MySqlType.DateTime, hasMultiSet, (int)activeParam.Scale) + "'";
													}
													else
													{
														paramStr = "'";
														paramStr += ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss",
															DateTimeFormatInfo.InvariantInfo);
														paramStr += "'";
													}
													break;
												case MySqlType.Time:
													paramStr = CollationHelper.a((TimeSpan)value);
													break;
												case MySqlType.TimeStamp:
													if (value is MySqlDateTime)
													{
														if (((INullable)value).IsNull)
														{
															paramStr = "NULL";
															break;
														}
														paramStr = "'" + FormatDateTime((MySqlDateTime)value, MySqlType.TimeStamp, hasMultiSet, (int)activeParam.Scale) + "'";
													}
													else
													{
														paramStr = "'";
														// Plain DateTime values use the compact form without
														// separators.
														paramStr += ((DateTime)value).ToString("yyyyMMddHHmmss",
															DateTimeFormatInfo.InvariantInfo);
														paramStr += "'";
													}
													break;
												case MySqlType.Bit:
													// The Int64 value is read as unsigned, so -1 is
													// written as 18446744073709551615.
													ulong longVal = (ulong)Convert.ToInt64(value);
													paramStr = longVal.ToString(NumberFormatInfo.InvariantInfo);
													break;
												case MySqlType.Guid:
													// Binary GUID columns get the 16 bytes from
													// ToByteArray, character columns get the
													// 36-character "D" text, and otherwise the value's
													// string is encoded.
													if (IsBinaryGuid())
													{
														if (value is MySqlGuid)
														{
															if (((INullable)value).IsNull)
															{
																paramStr = "NULL";
																paramBytes = null;
																break;
															}
															paramBytes = ((MySqlGuid)value).c();
														}
														else if (value is Guid)
														{
															Guid guid = (Guid)value;
															paramBytes = guid.ToByteArray();
														}
														else	// any other value is read as the text of a Guid
															paramBytes = new Guid(value.ToString()).ToByteArray();

														paramBytes = CollationHelper.a(paramBytes, paramBytes.Length);
														paramBytesLength = paramBytes.Length;
													}
													else if (IsCharGuid())
													{
														if (value is MySqlGuid)
														{
															if (((INullable)value).IsNull)
															{
																paramStr = "NULL";
																paramBytes = null;
																break;
															}
															paramBytes = CollationHelper.bpf(((MySqlGuid)value).b("D"));
														}
														else if (value is Guid)
														{
															Guid guid = (Guid)value;
															paramBytes = CollationHelper.bpf(guid.ToString("D"));
														}

														paramBytesLength = paramBytes.Length;
													}
													else
													{
														string stringValue = value.ToString();
														CollationHelper.a(ref stringValue);
														paramBytes = command.GetEncoding().GetBytes(stringValue);
														paramBytesLength = paramBytes.Length;
													}
													paramStr = "'";
													break;
												default:
													// Strings are encoded and quoted; other values are
													// written as their unquoted ToString text.
													if (value is string)
													{
														string stringValue = (string)value;
														CollationHelper.a(ref stringValue);
														paramBytes = command.GetEncoding().GetBytes(stringValue);
														paramBytesLength = paramBytes.Length;
														paramStr = "'";
													}
													else
														paramStr = value.ToString();
													break;
											}
										}
									}

									//copy the sql text before the paramater
									//into the resultant byte [] array
									int minsize = (int)(resultStream.Position) + (tokenStart - index - 1 + paramStr.Length) * 3;
									if (paramBytes != null)		//Added more space for the additional marks
										minsize += paramBytesLength + 1;
									// Capacity is set directly only above 16777216 bytes; below
									// that, SetLength grows the stream.
									if (minsize > 16777216 && minsize > resultStream.Capacity)
										resultStream.Capacity = minsize;
									// Length can go past the data actually written; Position marks
									// the real end, which is why statementLength is taken from
									// Position.
									resultStream.SetLength(minsize);

									byte[] rawBytes = resultStream.GetBuffer();
									int resultIndex = (int)resultStream.Position;
									// Encodes straight into the stream's buffer, skipping an
									// intermediate array.
									resultIndex += scriptEncoding.GetBytes(script, index, tokenStart - index - 1, rawBytes, resultIndex);
									// copy the parameter value as a string to the result array
									resultIndex += scriptEncoding.GetBytes(paramStr, 0, paramStr.Length, rawBytes, resultIndex);
									resultStream.Position = resultIndex;

									// set the new start location
									index = scriptIndex;

									if (paramBytes == null)
										continue;

									// if we had parameter bytes, copy
									// them in and move on
									resultStream.Write(paramBytes, 0, paramBytesLength);
									//must have finishing quote for strings.
									resultStream.WriteByte((byte)'\'');
									continue;
								}
								break;
							case 'C':
							case 'c':
								if (checkFirstTokenAfterStmtComplete && chPrev == '\0' 
									&& (scriptIndex + 6) < scriptSize
									&& (script[scriptIndex + 1] == 'r' || script[scriptIndex + 1] == 'R')
									&& (script[scriptIndex + 2] == 'e' || script[scriptIndex + 2] == 'E')
									&& (script[scriptIndex + 3] == 'a' || script[scriptIndex + 3] == 'A')
									&& (script[scriptIndex + 4] == 't' || script[scriptIndex + 4] == 'T')
									&& (script[scriptIndex + 5] == 'e' || script[scriptIndex + 5] == 'E')
									)
								{
									// CREATE and ALTER only turn on the definition checks; the
									// scan moves past the keyword.
									scriptIndex += 6;
									checkForDefinition = true;
									waitForDeclarationStart = true;
								}
								break;
							case 'A':
							case 'a':
								if (checkFirstTokenAfterStmtComplete && chPrev == '\0'
									&& (scriptIndex + 5) < scriptSize
									&& (script[scriptIndex + 1] == 'l' || script[scriptIndex + 1] == 'L')
									&& (script[scriptIndex + 2] == 't' || script[scriptIndex + 2] == 'T')
									&& (script[scriptIndex + 3] == 'e' || script[scriptIndex + 3] == 'E')
									&& (script[scriptIndex + 4] == 'r' || script[scriptIndex + 4] == 'R')
									)
								{
									scriptIndex += 5;
									checkForDefinition = true;
									waitForDeclarationStart = true;
								}
								break;
							case 'U':
							case 'u':
								if (checkFirstTokenAfterStmtComplete && chPrev == '\0'
									&& (scriptIndex + 6) < scriptSize
									&& (script[scriptIndex + 1] == 'p' || script[scriptIndex + 1] == 'P')
									&& (script[scriptIndex + 2] == 'd' || script[scriptIndex + 2] == 'D')
									&& (script[scriptIndex + 3] == 'a' || script[scriptIndex + 3] == 'A')
									&& (script[scriptIndex + 4] == 't' || script[scriptIndex + 4] == 'T')
									&& (script[scriptIndex + 5] == 'e' || script[scriptIndex + 5] == 'E')
									)
								{
									scriptIndex += 6;
									// Only reports the statement kind through declarantion; no
									// text is changed.
									declarantion = "update";
								}
								else
								if ((chPrev == '\0' || (commentedQuery && chPrev == '*')) && scriptIndex + 3 < scriptSize && this.IsKeywordAt(script, scriptIndex, "use"))
								{
									waitChargesetStatement = true;
									scriptIndex = scriptIndex + 3;
									returnValueStart = scriptIndex;
									outputType = StatementSwitchKind.b;
								}

								break;
							case 'I':
							case 'i':
								if (checkFirstTokenAfterStmtComplete && chPrev == '\0' 
									&& (scriptIndex + 6) < scriptSize
									&& (script[scriptIndex + 1] == 'n' || script[scriptIndex + 1] == 'N')
									&& (script[scriptIndex + 2] == 's' || script[scriptIndex + 2] == 'S')
									&& (script[scriptIndex + 3] == 'e' || script[scriptIndex + 3] == 'E')
									&& (script[scriptIndex + 4] == 'r' || script[scriptIndex + 4] == 'R')
									&& (script[scriptIndex + 5] == 't' || script[scriptIndex + 5] == 'T')
									)
								{
									scriptIndex += 6;
									declarantion = "insert";
								}
								break;
							case 'D':
							case 'd':
								if (checkFirstTokenAfterStmtComplete && chPrev == '\0'
									&& (scriptIndex + 6) < scriptSize
									&& (script[scriptIndex + 1] == 'e' || script[scriptIndex + 1] == 'E')
									&& (script[scriptIndex + 2] == 'l' || script[scriptIndex + 2] == 'L')
									&& (script[scriptIndex + 3] == 'e' || script[scriptIndex + 3] == 'E')
									&& (script[scriptIndex + 4] == 't' || script[scriptIndex + 4] == 'T')
									&& (script[scriptIndex + 5] == 'e' || script[scriptIndex + 5] == 'E')
									)
								{
									scriptIndex += 6;
									declarantion = "delete";
								}
								else
								if (chPrev == '\0' && checkForDefinition && (scriptIndex + 7) < scriptSize)
								{
									// "definer" after CREATE or ALTER switches to sending the
									// whole text at once.
									if (string.Compare(script, scriptIndex, "definer", 0, 7, StringComparison.OrdinalIgnoreCase) == 0)
										this.wholeScript = true;
								}
								else
								if (chPrev == '\0' && !waitForDeclarationStart && (scriptIndex + 10) < scriptSize && string.Compare(script, scriptIndex, "delimiter ", 0, 10, StringComparison.OrdinalIgnoreCase) == 0)
								{
									scriptIndex += 9;
									string delimiter;
									scriptIndex = ReadDelimiter(scriptIndex, out delimiter);
									index = scriptIndex;
									terminatador = delimiter;
									this.currentTerminator = delimiter;
									checkFirstTokenAfterStmtComplete = true;
									continue;
								}
								break;
							case 'P':
							case 'p':
								if (chPrev == '\0' && checkForDefinition && (scriptIndex + 9) < scriptSize && string.Compare(script, scriptIndex, "procedure", 0, 9, StringComparison.OrdinalIgnoreCase) == 0)
								{
									this.wholeScript = true;
								}
								break;
							case 'F':
							case 'f':
								if (chPrev == '\0' && checkForDefinition && (scriptIndex + 8) < scriptSize && string.Compare(script, scriptIndex, "function", 0, 8, StringComparison.OrdinalIgnoreCase) == 0)
								{
									this.wholeScript = true;
								}
								break;
							case 'T':
							case 't':
								if (chPrev == '\0' && checkForDefinition && (scriptIndex + 7) < scriptSize && string.Compare(script, scriptIndex, "trigger", 0, 7, StringComparison.OrdinalIgnoreCase) == 0)
								{
									this.wholeScript = true;
								}
								break;
							case 'E':
							case 'e':
								if (chPrev == '\0' && checkForDefinition && (scriptIndex + 5) < scriptSize && string.Compare(script, scriptIndex, "event", 0, 5, StringComparison.OrdinalIgnoreCase) == 0)
								{
									this.wholeScript = true;
								}
								break;
							case 'S':
							case 's':
								if (chPrev == '\0'
									&& (scriptIndex + 6) < scriptSize
									&& (script[scriptIndex + 1] == 'e' || script[scriptIndex + 1] == 'E')
									&& (script[scriptIndex + 2] == 'l' || script[scriptIndex + 2] == 'L')
									&& (script[scriptIndex + 3] == 'e' || script[scriptIndex + 3] == 'E')
									&& (script[scriptIndex + 4] == 'c' || script[scriptIndex + 4] == 'C')
									&& (script[scriptIndex + 5] == 't' || script[scriptIndex + 5] == 'T')
									)
								{
									// A SELECT stops a later "delimiter " word from being taken as
									// a command; continue skips the usual increment because
									// scriptIndex is already past the keyword.
									waitForDeclarationStart = true;
									scriptIndex += 6;
									continue;
								}
								else
								if ((chPrev == '\0' || (commentedQuery && chPrev == '*')) && scriptIndex + 3 < scriptSize && string.Compare(script, scriptIndex, "set", 0, 3, StringComparison.OrdinalIgnoreCase) == 0)
								{
									scriptIndex = scriptIndex + 3;
									int nameIndex = scriptIndex;
									for (; nameIndex < scriptSize && (char.IsWhiteSpace(script[nameIndex]) || char.IsControl(script[nameIndex])); nameIndex++)
									{
									}

									if (nameIndex + 5 < scriptSize && string.Compare(script, nameIndex, "names", 0, 5, StringComparison.OrdinalIgnoreCase) == 0)
									{
										waitChargesetStatement = true;
										scriptIndex = nameIndex + 5;
										returnValueStart = scriptIndex;
										outputType = StatementSwitchKind.c;
									}
								}
								break;
							default:
								// Any other visible character outside literals ends the first-word
								// checks for the statement.
								if (!isWhiteSpace && chPrev == '\0')
								{
									checkForDefinition = false;
									checkFirstTokenAfterStmtComplete = false;
								}
								break;
						}
					}

					// Whole-script mode encodes the entire text, not just from position, into an
					// array one byte longer, so its last byte stays zero; in collection mode it
					// returns null.
					if (this.wholeScript)
					{
						if (scriptEncoding == null)
							return null;
						byte[] unpreparedBytes = new byte[scriptEncoding.GetByteCount(script) + 1];
						statementLength = scriptEncoding.GetBytes(script, 0, script.Length, unpreparedBytes, 0) + 1;
						return unpreparedBytes;
					}

					// move the cursor up and start the new eval
					scriptIndex++;
				}
			}
			
			// done with the parse...
			position = scriptIndex;

			//Set the output info
			if (buildStatements && waitChargesetStatement)
			{
				string code;

				if (returnValueEnd == -1)
				{
					if (this.IsTerminatorAt(scriptIndex - terminatador.Length, terminatador, tk))
						code = UnquoteName(script.Substring(returnValueStart, position - returnValueStart - terminatador.Length), outputType);
					else
						code = UnquoteName(script.Substring(returnValueStart, position - returnValueStart), outputType);
				}
				else
					code = UnquoteName(script.Substring(returnValueStart, returnValueEnd - returnValueStart), outputType);

				outputInfo = new ResultOwner(code, outputType);
			}

			if (!buildStatements)
			{
				command.SetParameters(commandParameters);
				return null;
			}

			// The missing-parameter check runs only on a call that finds nothing but whitespace or
			// terminators; a call that starts at the end of the text returns null earlier without
			// it.
			if (stmtComplete)
			{
				CheckMissingParameters();
				return null;
			}

			// copy the non-parameter portion of the script into the buffer
			if (index < script.Length)
			{
				// Move back checking number of written characters, so last ';' or DELIMITER are not written
				if (this.IsTerminatorAt(scriptIndex - terminatador.Length, terminatador, tk))
					scriptIndex -= terminatador.Length;

				// Reserves three bytes per character, computed as long so very long text does not
				// overflow int.
				long minsize = (resultStream.Position) + (scriptIndex - index) * 3L;	//added space for the parameter conversion
				// Above 0x3FFFFFFF bytes the text is encoded in chunks of 1024 characters through
				// a 3072-byte array, and writing past int.MaxValue - 1 bytes throws.
				if (minsize > 0x3FFFFFFF)
				{
					byte[] convertBytes = new byte[3 * 1024];
					int byteCount = convertBytes.Length / 3;
					int charIndex = index;
					int copiedBytes = 0;
					while (charIndex < scriptIndex)
					{
						copiedBytes = scriptEncoding.GetBytes(script, charIndex, Math.Min(byteCount, scriptIndex - charIndex), convertBytes, 0);
						resultStream.Write(convertBytes, 0, copiedBytes);
						// The last chunk may be shorter, but moving charIndex a full chunk still
						// ends the loop.
						charIndex += byteCount;
						// test for the max allowable MemoryStream length
						if (resultStream.Position > int.MaxValue - 1)
							throw new InvalidOperationException("The statement is too long.");
					}
				}
				else
				{
					if (minsize > 16777216 && minsize > resultStream.Capacity)
						resultStream.Capacity = (int)minsize;
					resultStream.SetLength(minsize);

					int writtenBytes = scriptEncoding.GetBytes(
						script,
						index,
						scriptIndex - index,
						resultStream.GetBuffer(),
						(int)resultStream.Position);

					resultStream.Seek(writtenBytes, SeekOrigin.Current);
				}
			}


			// Zero-terminated, with statementLength counting the zero byte.
			resultStream.WriteByte((byte)0);
			statementLength = (int)resultStream.Position;

			return resultStream.GetBuffer();
		}
		private bool IsKeywordAt(string script, int scriptIndex, string statement)
		{
			return this.IsKeywordAt(script, scriptIndex, statement, false);
		}

		private bool IsKeywordAt(string script, int scriptIndex, string statement, bool makeSafty)
		{
			int length = statement.Length;
			int index = this.SkipSpacesAndComments(script, scriptIndex);

			if ((index >= script.Length || script.Length - index < length))
				return false;

			if (string.Compare(script, index, statement, 0, length, StringComparison.OrdinalIgnoreCase) == 0)
			{
				//Check preceding char
				if (index > 0 && script[index - 1] != ' ')
				{
					if (!(index > 1 && script[index - 1] == '/' && script[index - 2] == '*'))
						return false;
				}

				if (!makeSafty)
				{
					//Check following char
					if (script.Length < index + length + 1)
						return false;
					if (script[index + length] != ' ')
						return false;
				}
				else
				{
					if (script.Length > index + length)
						if (char.IsLetterOrDigit(script[index + length]) || script[index + length] == '_')
							return false;
				}
				
				return true;
			}

			return false;
		}

		private int SkipSpacesAndComments(string statement, int index)
		{
			bool isComment = false;
			// Starts one before index because the loop increments before it tests.
			index = index - 1;

			while (statement.Length > ++index)
			{
				if (!isComment)
				{
					if (statement[index] == ' ')
						continue;
					else if (char.IsLetterOrDigit(statement[index]) || statement[index] == '_')
						break;
				}

				if (statement.Length > index + 1 && statement[index] == '/' && statement[index + 1] == '*')
				{
					isComment = true;
					index++;
				}
				else if (statement.Length > index + 1 && statement[index] == '*' && statement[index + 1] == '/')
				{
					isComment = false;
					index++;
				}
			}

			return index;
		}

		/// <summary>
		/// Reports the first parameter that was never referenced. It returns quietly when any
		/// parameter has the LIMIT parameter name (or that name is "?"), or when a parameter with
		/// the reported name is Output or ReturnValue. Two or more parameters sharing that name
		/// give the duplicate message; one gives the missing message.
		/// </summary>
		private void CheckMissingParameters()
		{
			if (buildStatements && (pendingParameters != null) && (pendingParameters.Count > 0))
			{
				int paramOccurences = 0;
				string paramName = ((CommandParameter)pendingParameters[0]).ParameterName;

				foreach (CommandParameter param in command.GetParameterCollection())
				{
					if (param.ParameterName == limitParameterName || limitParameterName == "?")
						return;

					if (param.ParameterName == paramName)
					{
						if (param.Direction == ParameterDirection.Output)
							return;
						if (param.Direction == ParameterDirection.ReturnValue)
							return;
						paramOccurences++;
					}
				}
				if (paramOccurences > 1)
					throw new InvalidOperationException(string.Format(ErrorMessages.a("ParamDuplicated"), String.Copy(paramName)));
				else
					throw new InvalidOperationException(string.Format(ErrorMessages.a("ParamMissing"), String.Copy(paramName)));
			}
		}
		/// <summary>
		/// Trims the captured USE or SET NAMES argument and strips a surrounding backtick pair;
		/// when there is none, double and then single quote pairs are checked. Example: " `my db` "
		/// gives "my db".
		/// </summary>
		private string UnquoteName(string name, StatementSwitchKind newParamInfoType)
		{
			if (name == null || name.Length == 0)
				return name;

			name = name.Trim();
			if (name.Length == 0)
				return name;

			int last = name.Length - 1;

			bool quoted = false;
			if ((name[0] == '`') && (name[last] == '`'))
			{
				name = name.Substring(1, last - 1);
				quoted = true;
			}
			if (!quoted && (name[0] == '\"') && (name[last] == '\"'))
			{
				name = name.Substring(1, last - 1);
				quoted = false;
			}
			if (!quoted && (name[0] == '\'') && (name[last] == '\''))
			{
				name = name.Substring(1, last - 1);
				quoted = false;
			}

			if (newParamInfoType == StatementSwitchKind.c)
				name = name.Trim();

			return name;
		}
		/// <summary>
		/// Reads from index to the end of the line, trims it and returns the index of the line
		/// break or end of text; "DELIMITER" followed by nothing but spaces throws.
		/// </summary>
		private int ReadDelimiter(int index, out string terminator)
		{
			terminator = string.Empty;
			int scriptLen = this.sql.Length;
			int start = index;
			for (; index < scriptLen; index++)
			{
				if (this.sql[index] == '\r' || this.sql[index] == '\n')
					break;
			}

			if (index > start)
				terminator = this.sql.Substring(start, index - start).Trim();

			if (terminator == string.Empty)
				throw new InvalidOperationException("The DELIMITER command must be followed by a charcter or string value, that will be used as delimiter.");

			return index;
		}
		/// <summary>
		/// The first character is compared first to avoid building a substring; then the whole
		/// terminator is compared with the text at index, and a terminator running past the end
		/// never matches.
		/// </summary>
		private bool IsTerminatorAt(int index, string terminator, char initialChar)
		{			
			if (terminator[0] == initialChar)
			{
				var length = terminator.Length;
				return this.sql.Length - index >= length
					&& string.Compare(terminator, this.sql.Substring(index, length)) == 0;
			}
			return false;
		}
		/// <summary>
		/// tmp is the number of characters cut from the 21-character timestamp pattern: scale 6
		/// gives 0 (".FFFFFF"), scale 3 gives 3 (".FFF"), scale 1 gives 5 (".F"), scale 0 gives 7
		/// (no fraction) and scales above 6 give 0. Fractions are written only when microseconds
		/// are above zero and the connection flag is off; DateTime always uses all six digits.
		/// </summary>
		private string FormatDateTime(MySqlDateTime param, MySqlType type, bool hasMultiSet, int scale)
		{
			var tmp = 6 - scale;
			tmp = tmp < 0
					  ? 0
					  : tmp > 5 ? 7 : tmp;

			switch (type)
			{
				case MySqlType.Date:
					return param.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);

				case MySqlType.DateTime:
					if (param.GetMicrosecond() > 0 && !hasMultiSet)
						return param.ToString("yyyy-MM-dd HH:mm:ss.FFFFFF", DateTimeFormatInfo.InvariantInfo);
					return param.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);

				case MySqlType.TimeStamp:
					if (param.GetMicrosecond() > 0 && !hasMultiSet)
						return param.ToString("yyyyMMddHHmmss.FFFFFF".Substring(0, "yyyyMMddHHmmss.FFFFFF".Length - tmp), DateTimeFormatInfo.InvariantInfo);
					return param.ToString("yyyyMMddHHmmss", DateTimeFormatInfo.InvariantInfo);

				default:
					throw new InvalidOperationException(string.Format("Unsupported '{0}' type by datetime converter.", type));
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetPosition()
		{
			return this.position;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public System.Text.Encoding GetEncoding()
		{
			return this.command.GetEncoding();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public string GetSql()
		{
			return this.sql;
		}
		[System.Runtime.CompilerServices.SpecialName]
		private bool IsBinaryGuid()
		{
			try
			{
				// Any exception from the connection chain counts as false, so the IsCharGuid check
				// and then the plain-string fallback come next.
				return this.command.GetConnection().aj().k();
			}
			catch
			{
				return false;
			}
		}
		[System.Runtime.CompilerServices.SpecialName]
		private bool IsCharGuid()
		{
			try
			{
				return this.command.GetConnection().aj().l();
			}
			catch
			{
				return false;
			}
		}
	}
}
