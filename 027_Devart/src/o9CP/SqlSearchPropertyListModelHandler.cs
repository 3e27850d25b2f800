/*
 * Reads one search property list by name, with its owner taken from a LEFT JOIN, so a list with no
 * matching principal still gives a row. Read creates a SqlSearchPropertyListModel and hands it,
 * with the row, to base.Read.
 */
using System.Data;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace o9CP
{
    internal class SqlSearchPropertyListModelHandler : E9O9
    {
        private string listName;

        public SqlSearchPropertyListModelHandler(string name)
            : base("SearchPropertyList")
        {
            listName = name;
        }

        public override string GetQuery(string database)
        {
            return string.Format("SELECT\r\n  pl.name,\r\n  p.name AS owner\r\nFROM\r\n  sys.registered_search_property_lists AS pl WITH (NOLOCK)\r\nLEFT JOIN\r\n  sys.database_principals p WITH(NOLOCK) ON p.principal_id = pl.principal_id\r\nWHERE pl.name = N{0}\r\nORDER BY pl.name", (object)K9N2(listName));
        }

        public override void Read(IDataReader reader)
        {
            SqlSearchPropertyListModel model = new SqlSearchPropertyListModel(new ObjectModelName(Context.NameConverter), w9Ss());
            // No column is read here. The row and the new model go to base.Read together.
            base.Read((Devart.SytaTor.IDbObjectModel)model, reader);
        }
    }
}
