/*
 * Script component whose Lexer uses the DB2 setting and keyword tables. TryReadStatement walks
 * tokens to split the source into statements, each of which keeps its start, length, line, column
 * and kind. Statements run through the inherited ScriptBase machinery on the DB2Connection. The
 * command timeout follows the connection's Db2ConnectionSettings until the caller sets one
 * explicitly.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.IO;
using Devart.Common;
using Devart.Data.DB2.Devart.Data.Utilities;

namespace Devart.Data.DB2
{
	[
    LoaderDescription("DbScript_Description"),
	DesignerSerializer("Devart.Data.DB2.Design.DB2ScriptSerializer, Devart.Data.DB2.Design",
	 "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design"),
    Designer("Devart.Data.DB2.Design.DB2ScriptDesigner, Devart.Data.DB2.Design"),
	]
	internal class Db2DbScript : ScriptBase
	{
		public Db2DbScript() : this((string)null, (DB2Connection)null)
		{
		}

        public Db2DbScript(string text) : this(text, (DB2Connection)null)
		{
		}

        /// <summary>
        /// The connection is set before the text so OnConnectionChanged can take its timeout. The
        /// lexer already holds the text, so SetScriptText invalidates only if the stored text
        /// differs from it.
        /// </summary>
        public Db2DbScript(string text, DB2Connection connection) : base(new Lexer(text, LexerTables.SettingCodes, LexerTables.KeywordCodes, LexerOptions.a | LexerOptions.b))
		{
            SetConnection(connection);
            SetScriptText(text);
		}

        public Db2DbScript(Stream stream) : this(stream, (DB2Connection)null)
        {
        }

        public Db2DbScript(TextReader reader) : this(reader, (DB2Connection)null)
        {
        }

        /// <summary>
        /// The stream is wrapped with Encoding.Default. That reader is not tracked by Cleanup.
        /// </summary>
        public Db2DbScript(Stream stream, DB2Connection connection) : base(new Lexer(new StreamReader(stream, System.Text.Encoding.Default), LexerTables.SettingCodes, LexerTables.KeywordCodes, LexerOptions.a | LexerOptions.b))
        {
            SetConnection(connection);
        }

        public Db2DbScript(TextReader reader, DB2Connection connection) : base(new Lexer(reader, LexerTables.SettingCodes, LexerTables.KeywordCodes, LexerOptions.a | LexerOptions.b))
        {
			SetConnection(connection);
		}

		/// <summary>
		/// Runs only while the timeout has not been set explicitly. It copies the settings value
		/// through SetCommandTimeout and then clears TimeoutDirty, so the value is still treated as
		/// coming from the connection.
		/// </summary>
		protected override void OnConnectionChanged()
		{
			if(!TimeoutDirty && GetConnection2() != null)
            {
				Db2ConnectionSettings iStorageOptsFromConnection = GetConnection2().x() as Db2ConnectionSettings;
				if (iStorageOptsFromConnection != null)
				{
					SetCommandTimeout(iStorageOptsFromConnection.m());
					TimeoutDirty = false;
				}
			}
		}

        public DB2Connection GetConnection2() => (DB2Connection)GetConnection();

        public void SetConnection(DB2Connection connection)
		{
			base.SetConnection((IDbConnection)connection);
		}

        public override string GetScriptText() => base.GetScriptText();

        public override void SetScriptText(string value) => base.SetScriptText(value);

        /// <summary>
        /// Reads tokens until a terminator follows at least one token, and returns false if the
        /// token stream ends first. A terminator is token kind j, token 1010 (except inside a kind
        /// g statement), or token 1007 starting its line when it is followed by kind j or by a
        /// token on a later line. A terminator with nothing before it only moves the start past
        /// itself.
        /// </summary>
        protected override bool TryReadStatement(out ScriptStatement statement)
		{
			// With a reader source the lexer is marked here so TextBefore can return the statement
			// text at the end. A string source keeps no text, and it is cut later from the
			// offsets.
			if(ScriptSource.GetReader() != null)
				ScriptSource.BeginMark();

			// First token of the candidate statement. Its StartPos, line and column become the
			// statement's.
			Token savedToken = ScriptSource.PeekToken();
			Token lastToken = null;

			bool ret = false;
			statement = null;
			StatementKind stmtKind = StatementKind.a;
			do
			{
				lastToken = ScriptSource.NextToken();
				if(
                    (lastToken.Kind == TokenKind.j) ||
                    (lastToken.IntValue == 1010 && stmtKind != StatementKind.g) ||
					(lastToken.IntValue == 1007 && lastToken.LineStart == lastToken.StartPos &&
					(ScriptSource.PeekToken().Kind == TokenKind.j || ScriptSource.PeekToken().Line > lastToken.Line))
				    )
                {
                    if (savedToken.StartPos < lastToken.StartPos)
					{
						// A kind mapped from the first token replaces any kind found while
						// scanning, including g. Kind a leaves the scanned kind in place.
						StatementKind dbCmdStmtType = MapStatementKind(savedToken);
						if(dbCmdStmtType != StatementKind.a)
							stmtKind = dbCmdStmtType;

						ret = true;
                        break;
					}
                    // Empty statement such as a lone terminator: the start moves to the next token
                    // and scanning goes on.
                    savedToken = ScriptSource.PeekToken();
				}
                else {
                  
                    Token locToken1 = ScriptSource.PreviousToken();
                    Token locToken2 = ScriptSource.PeekToken();

                    // Kind g is set when the statement opens with token 3001 or 3002. It is also
                    // set when the next token is 3003, 3005, 3006 or 3021 and the current token is
                    // either 2026 at the statement start or "REPLACE" (case-insensitive) following
                    // token 2019. From then on token 1010 no longer ends the statement.
                    if( ((lastToken.IntValue == 3001 || lastToken.IntValue == 3002) && lastToken.StartPos == savedToken.StartPos) ||
                        (( (locToken2.IntValue == 3003) || 
                        (locToken2.IntValue == 3005) ||
                        (locToken2.IntValue == 3006) || 
                        (locToken2.IntValue == 3021)) &&
                        ((lastToken.IntValue == 2026 && lastToken.StartPos == savedToken.StartPos) ||
                        (String.Compare(lastToken.ToString(), "REPLACE", true) == 0 && locToken1.IntValue == 2019))))
                    {
                        stmtKind = StatementKind.g;
                    }
                }
			}
			while(lastToken.Kind != TokenKind.j);
			
            if (ret)
            {
                string cmdText;
                if (ScriptSource.GetReader() != null)
                    cmdText = ScriptSource.TextBefore(lastToken);
                else
                    cmdText = null;

                // The length runs up to the terminator and excludes it. A first token at 10 and a
                // terminator at 35 give length 25, covering characters 10 to 34.
                int iLen = lastToken.StartPos - savedToken.StartPos;
                statement = CreateStatement(savedToken.StartPos, iLen, savedToken.Line, savedToken.GetColumn(), cmdText, stmtKind);
            }

			return ret;
		}

        /// <summary>
        /// Reads the timeout from the connection's settings when both exist. Otherwise it falls
        /// back to the stored field, which starts at 30.
        /// </summary>
        protected override int ReadCommandTimeout()
		{
            if (GetConnection2() != null && GetConnection2().x() != null)
                return ((Db2ConnectionSettings)GetConnection2().x()).m();
            return base.ReadCommandTimeout();
		}
    }
}
