using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace o9CP
{
  /// <summary>
  /// An o9CP reader of the extended properties of one database object (an assembly, a certificate): the query given
  /// takes the object's name as {0}; each row is a property of the object its parent column names.
  /// </summary>
  internal abstract class L9VS : M9Ni
  {
    private readonly string objectName;
    private readonly DbObjectType objectType;
    private readonly string query;

    protected L9VS(string objectName, DbObjectType objectType, string query)
      : base(objectType + "ExtendedProperties")
    {
      this.objectName = objectName;
      this.objectType = objectType;
      this.query = query;
    }

    public override string GetQuery(string parameter)
    {
      return string.Format(query, K9N2(objectName));
    }

    public override void Read(IDataReader reader)
    {
      SqlExtendedPropertyModel property = g9NA(reader);
      property.Parent = G9SX(reader.GetString(reader.GetOrdinal("parent")), objectType, null);
      e9SK(property, null);
    }
  }
}
