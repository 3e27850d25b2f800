/*
 * Executes raw query text as given. The constructor trims the text and parses its field list into
 * column bindings once. Each Read sends the same text through QueryMore or QueryAll, depending on
 * the protocol flag, and wraps the result with those bindings. Releasing resources drops the
 * connection, after which Read has no connection to use.
 */
using System;

using Devart.Data.Expressions;
using Devart.Data.Internal.PartnerService;

namespace Devart.Data.Salesforce
{
    internal sealed class SalesforceCustomStatement : DbCommandBase
    {
        private readonly bool _protocol;

        private readonly string _select;
        private ISalesforceClient _connection;
        private readonly QueryResultReader.ColumnBinding[] _from;

        internal SalesforceCustomStatement(ISalesforceClient connection, SqlCustomStatement command, bool protocol)
        {
            _protocol = protocol;

            _connection = connection;
            _select = command.Text.Trim();
            _from = Parse(_select);
        }

        protected override void ReleaseResources(bool disposing)
        {
            _connection = null;
        }

        public override IDataRecordReader Read(IParameterCollection parameters, FetchMode mode)
        {
            QueryResult q = null;
            if (_protocol)
                q = _connection.QueryMore(_select);
            else
                q = _connection.QueryAll(_select);

            return new QueryResultReader(_connection, _from, q);
        }

        /// <summary>
        /// Assumes the text starts with a six-character keyword such as SELECT and contains " FROM
        /// " after it, matched without regard to case. If " FROM " is missing, IndexOf gives -1 and
        /// Substring throws ArgumentOutOfRangeException.
        /// </summary>
        private static QueryResultReader.ColumnBinding[] Parse(string sql)
        {
            sql = sql.Trim();
            int fromPos = sql.IndexOf(" FROM ", 6, StringComparison.InvariantCultureIgnoreCase);
            string fieldsString = sql.Substring(6, fromPos - 6).Trim();
            // Fields are split on commas and empty entries are dropped; for example, "SELECT Id,
            // Account.Name FROM Contact" yields Id and Account.Name.
            string[] fields = fieldsString.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            QueryResultReader.ColumnBinding[] fromFields = new QueryResultReader.ColumnBinding[fields.Length];

            for (int i = 0; i < fields.Length; i++)
            {
                string field = fields[i].Trim();
                QueryResultReader.ColumnBinding f;
                f = new QueryResultReader.ColumnBinding();

                // A field is split only at its first dot: Account.Name gives table Account and
                // column Name, and Owner.Account.Name gives table Owner and column Account.Name. A
                // leading dot (dot = 0) leaves the whole text as the column name.
                int dot = field.IndexOf('.');
                if (dot > 0)
                {
                    f.TableName = field.Substring(0, dot);
                    f.ColumnName = field.Substring(dot + 1);
                }
                else
                    f.ColumnName = field;

                fromFields[i] = f;
            }

            return fromFields;
        }
    }
}
