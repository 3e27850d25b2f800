/*
 * Fills the SearchProperties of search property lists that were already loaded, using rows from
 * sys.registered_search_properties. Rows arrive sorted by list name, so Read collects consecutive
 * rows for one list in a buffer and hands the buffer to that list whenever the name changes.
 * BeforeFetch must run first to get the list collection. AfterFetch flushes the last group, which
 * would otherwise never be assigned.
 */
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;
using MetadataQueries.Base;

namespace SearchPropertyLists
{
  internal class SearchPropertyListLoader : DatabaseChildQuery
  {
    private Devart.SytaTor.Repository.IDescribeModelCollection searchPropertyLists;
    /// <summary>
    /// Buffer for the current list's rows. It stays null until the first Read flushes, and each
    /// flush replaces it with a new empty list.
    /// </summary>
    private List<SqlSearchProperty> properties;
    private SqlSearchPropertyListModel currentList;
    private int listIndex;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public SearchPropertyListLoader()
      : base("SearchPropertyListProperty")
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void BeforeFetch()
    {
      this.searchPropertyLists = (Devart.SytaTor.Repository.IDescribeModelCollection) this.Context.GetCollection((Devart.SytaTor.Repository.IServerReader) this, DbObjectType.SearchPropertyList);
      base.BeforeFetch();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void AfterFetch()
    {
      this.FlushProperties();
      base.AfterFetch();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string GetQuery(string filter)
    {
      return "SELECT\r\n  rpl.name as list_name,\r\n  rp.property_int_id,\r\n  rp.property_name,\r\n  rp.property_set_guid,\r\n  rp.property_description\r\nFROM \r\n  sys.registered_search_properties AS rp WITH (NOLOCK)\r\nINNER JOIN \r\n  sys.registered_search_property_lists AS rpl WITH (NOLOCK) ON rp.property_list_id = rpl.property_list_id\r\nORDER BY \r\n  rpl.name";
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Read(IDataReader reader)
    {
      string name = reader.GetString(reader.GetOrdinal("list_name"));
      // Trace for rows A, A, B: the first row flushes nothing and creates the buffer, and the
      // second adds to A's buffer. Row B hands two properties to A and starts a new buffer, and
      // AfterFetch then gives B its one property.
      if (this.currentList == null || ((DbObjectModel) this.currentList).Name != name)
      {
        this.FlushProperties();
        // If the lookup gives null, the rows for that name are collected but never assigned,
        // because a flush needs a current list.
        this.currentList = (SqlSearchPropertyListModel) DataReaderHelper.FindModelByName(this.searchPropertyLists, name, ref this.listIndex);
      }
      SqlSearchProperty sqlSearchProperty = new SqlSearchProperty();
      sqlSearchProperty.Description = reader.IsDBNull(reader.GetOrdinal("property_description")) ? null : reader.GetString(reader.GetOrdinal("property_description"));
      sqlSearchProperty.IntId = reader.GetInt32(reader.GetOrdinal("property_int_id"));
      sqlSearchProperty.Name = reader.GetString(reader.GetOrdinal("property_name"));
      sqlSearchProperty.SetGuid = reader.GetGuid(reader.GetOrdinal("property_set_guid"));
      this.properties.Add(sqlSearchProperty);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void FlushProperties()
    {
      // With no rows at all, both fields are still null at AfterFetch, so no list is touched. The
      // buffer object itself is handed to the list, which is why a fresh buffer is created right
      // after.
      if (this.properties != null && this.currentList != null)
        this.currentList.SearchProperties = (IList<SqlSearchProperty>) this.properties;
      this.properties = new List<SqlSearchProperty>();
    }
  }
}
