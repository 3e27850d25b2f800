/*
 * Runs SQL scripts against a SQLiteConnection by handing a lexer to the ScriptExecutor base, which
 * splits the text into statements and keeps the connection. Every constructor builds the lexer
 * with the same SQL keyword tables and the SplitStatements and OpenCloseComment options. The text
 * may come from a string, a Stream or a TextReader.
 */
namespace Devart.Data.SQLite
{
    using Devart.Common;
    using Devart.Common.Devart.Data.SQLite1141465;
    using System.ComponentModel;
    using System.IO;

    [LocalizedDescription("DbScript_Description"), Designer("Devart.Data.SQLite.Design.SQLiteScriptDesigner, Devart.Data.SQLite.Design")]
    internal partial class SQLiteScript : Devart.Common.ScriptExecutor
    {
        public SQLiteScript() : this((string) null, null)
        {
        }

        public SQLiteScript(string scriptText) : this(scriptText, null)
        {
        }

        /// <summary>
        /// Only this overload also stores the text through SetScriptText; the Stream and TextReader
        /// overloads leave the text to the lexer.
        /// </summary>
        public SQLiteScript(string scriptText, SQLiteConnection connection) : base(new Lexer(scriptText, SqlKeywordTable.QuoteTokenMap, SqlKeywordTable.KeywordTokens, LexerOptions.SplitStatements | LexerOptions.OpenCloseComment))
        {
            this.Connection = connection;
            this.SetScriptText(scriptText);
        }

        public SQLiteScript(Stream stream) : this(stream, null)
        {
        }

        public SQLiteScript(TextReader reader) : this(reader, null)
        {
        }

        /// <summary>
        /// The stream is read through a StreamReader using EncodingProvider.GetDefaultEncoding.
        /// </summary>
        public SQLiteScript(Stream stream, SQLiteConnection connection) : base(new Lexer(new StreamReader(stream, EncodingProvider.GetDefaultEncoding()), SqlKeywordTable.QuoteTokenMap, SqlKeywordTable.KeywordTokens, LexerOptions.SplitStatements | LexerOptions.OpenCloseComment))
        {
            this.Connection = connection;
        }

        public SQLiteScript(TextReader reader, SQLiteConnection connection) : base(new Lexer(reader, SqlKeywordTable.QuoteTokenMap, SqlKeywordTable.KeywordTokens, LexerOptions.SplitStatements | LexerOptions.OpenCloseComment))
        {
            this.Connection = connection;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public SQLiteConnection Connection
        {
            get
            {
                return (SQLiteConnection) base.GetConnection();
            }
            set
            {
                base.SetConnection(value);
            }
        }

        public override string GetScriptText()
        {
            return base.GetScriptText();
        }

        public override void SetScriptText(string value)
        {
            base.SetScriptText(value);
        }

        /// <summary>
        /// Takes the timeout from the connection's options when a connection with options is set,
        /// otherwise the base default; the cast expects those options to be
        /// SQLiteConnectionOptions.
        /// </summary>
        protected override int GetDefaultCommandTimeout()
        {
            if ((this.Connection != null) && (this.Connection.GetConnectionOptions() != null))
            {
                return ((SQLiteConnectionOptions) this.Connection.GetConnectionOptions()).GetDefaultCommandTimeout();
            }
            return base.GetDefaultCommandTimeout();
        }
    }
}
