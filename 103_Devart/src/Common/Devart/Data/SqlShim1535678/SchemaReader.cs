/*
 * ReadSchema returns null for any arguments unless a subclass overrides it, and the constructor
 * stores none of the stream, schema name or provider name it receives.
 */
using System.Data;
using System.Data.Common;
using System.IO;
using Devart.Data.Salesforce;
namespace Devart.Common.Devart.Data.SqlShim1535678
{
internal class SchemaReader
{
  public virtual DataTable ReadSchema(DbConnection connection, SalesforceConnection2 salesforceConnection, string collectionName, string[] restrictions)
  {
    return null;
  }

  public SchemaReader(Stream stream, string schemaName, string providerName)
  {
  }
}
}
