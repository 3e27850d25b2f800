/*
 * Reads one remote service binding, chosen by name, into a SqlRemoteServiceBindingModel: GetQuery
 * builds the catalog query and Read maps each returned row.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace ZalbeLiaSqlServer.Metadata.DiagramReaders
{
  internal class SqlRemoteServiceBindingsReader : SqlObjectReader
  {
    /// <summary>
    /// Binding name the query filters on, taken from the constructor's instance argument.
    /// </summary>
    private string bindingName;

    public SqlRemoteServiceBindingsReader(string instance) : base("RemoteServiceBinding")
    {
      bindingName = instance;
    }

    public override string GetQuery(string objectName)
    {
      // Bindings with an id of 65535 or less are left out, and rows come back in id order.
      return
          string.Format(
              @"SELECT
  rsb.name,
  rsb.remote_service_name,
  rsb.is_anonymous_on,
  p1.name AS owner,
  p2.name AS remote_principal_name
FROM sys.remote_service_bindings AS rsb WITH(NOLOCK)
LEFT JOIN sys.database_principals as p1 WITH(NOLOCK)
  ON p1.principal_id = rsb.principal_id
LEFT JOIN sys.database_principals as p2 WITH(NOLOCK)
  ON p2.principal_id = rsb.remote_principal_id
WHERE rsb.remote_service_binding_id > 65535 AND
  rsb.name = N{0}
ORDER BY rsb.remote_service_binding_id", QuoteString(bindingName));
    }

    public override void Read(IDataReader reader)
    {
      var model = new SqlRemoteServiceBindingModel(new ObjectModelName(Context.NameConverter), GetIdentifier2());

      model.IsAnonymous = reader.GetBoolean(reader.GetOrdinal("is_anonymous_on"));
      model.Service = reader.GetString(reader.GetOrdinal("remote_service_name"));
      // The remote principal's name is added as a User reference under the role name "User".
      model.AddReference(GetInternalRootReference(reader.GetString(reader.GetOrdinal("remote_principal_name")),
                                               DbObjectType.User, "User", GetIdentifier2()));

      // The partly filled model is passed, with the same row, to the Read overload that takes
      // both.
      this.Read(model, reader);
    }
  }
}
