/*
 * Gathers the registered search properties of one property list and stores them on that list's
 * model, which is already held in Context. BeforeFetch must load the list collection first. Read
 * groups consecutive rows that have the same list_name. When the list changes, it flushes the
 * gathered properties to the previous list and looks up the next list through y9SL.u9Sy.
 * AfterFetch flushes the last group, so the final list gets its properties only when AfterFetch
 * runs.
 */
using System.Collections.Generic;
using System.Data;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;

namespace o9CP
{
    internal class SqlSearchPropertyListPropertyModelHandler : M9Ni
    {
        private IDescribeModelCollection propertyLists;
        /// <summary>
        /// Properties gathered for currentList. The field starts null and is replaced with a new
        /// list after every flush.
        /// </summary>
        private List<SqlSearchProperty> properties;
        private SqlSearchPropertyListModel currentList;
        /// <summary>
        /// Passed by ref to u9Sy across rows.
        /// </summary>
        private int listIndex;
        private string listName;

        public SqlSearchPropertyListPropertyModelHandler(string name)
            : base("SearchPropertyListProperty")
        {
            listName = name;
        }

        public override void BeforeFetch()
        {
            // The collection is loaded before base.BeforeFetch is called.
            propertyLists = Context.GetCollection((IServerReader)this, Devart.SytaTor.DbObjectType.SearchPropertyList);
            base.BeforeFetch();
        }

        public override void AfterFetch()
        {
            FlushProperties();
            base.AfterFetch();
        }

        public override string GetQuery(string database)
        {
            return string.Format("SELECT\r\n  rpl.name as list_name,\r\n  rp.property_int_id,\r\n  rp.property_name,\r\n  rp.property_set_guid,\r\n  rp.property_description\r\nFROM \r\n  sys.registered_search_properties AS rp WITH (NOLOCK)\r\nINNER JOIN\r\n  sys.registered_search_property_lists AS rpl WITH (NOLOCK) ON rp.property_list_id = rpl.property_list_id\r\nWHERE rpl.name = N{0}\r\nORDER BY\r\n  rpl.name", (object)K9N2(listName));
        }

        public override void Read(IDataReader reader)
        {
            string name = reader.GetString(reader.GetOrdinal("list_name"));
            // The first row always takes this branch because currentList starts null, and that
            // flush creates the properties list before the first Add. For example, rows for lists
            // A, A, B flush nothing at the first A, give A its two properties at B, and give B its
            // property in AfterFetch.
            if (currentList == null || ((DbObjectModel)currentList).Name != name)
            {
                FlushProperties();
                // A list missing from the cache gives a null currentList. The next flush then
                // assigns nothing.
                currentList = (SqlSearchPropertyListModel)(object)y9SL.u9Sy(propertyLists, name, ref listIndex);
            }
            SqlSearchProperty property = new SqlSearchProperty();
            // Only the description is checked for null. The id, name and GUID columns are read
            // directly.
            property.Description = reader.IsDBNull(reader.GetOrdinal("property_description")) ? null : reader.GetString(reader.GetOrdinal("property_description"));
            property.IntId = reader.GetInt32(reader.GetOrdinal("property_int_id"));
            property.Name = reader.GetString(reader.GetOrdinal("property_name"));
            property.SetGuid = reader.GetGuid(reader.GetOrdinal("property_set_guid"));
            properties.Add(property);
        }

        private void FlushProperties()
        {
            // With either value null, nothing is assigned, but a fresh list is still created
            // below.
            if (properties != null && currentList != null)
            {
                currentList.SearchProperties = (IList<SqlSearchProperty>)properties;
            }
            // A new list replaces the field, so later rows are not added to the list just
            // assigned.
            properties = new List<SqlSearchProperty>();
        }
    }
}
